using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using RenroFen.Server;
using StandIn;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenroFen.Tests
{
    /// <summary>
    /// Starts the app as the start command does: the server in-process on a free loopback port, named by
    /// RENROFEN_SERVER, and the phone on a fresh storage folder; expectations come from the server's data.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected const string Aisyah = "aisyah@mail.example", Login = "https://www.elredex.example/app/member-login?email=";
        protected static readonly JsonObject Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")),
            null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();

        readonly WebApplication server;
        readonly string folder = Path.Combine(Path.GetTempPath(), "renrofen-test-" + Guid.NewGuid().ToString("N"));
        protected Phone phone;

        protected AppTest()
        {
            server = RetailerServer.Create(new[] { "--Logging:LogLevel:Default=Warning" });
            server.Urls.Add("http://127.0.0.1:0");
            server.StartAsync().Wait();
            Environment.SetEnvironmentVariable("RENROFEN_SERVER", server.Urls.First());
            phone = Phone.Start(folder);
        }

        public void Dispose()
        {
            phone.Dispose();
            server.StopAsync().Wait();
            Directory.Delete(folder, true);
        }

        /// <summary>Closes the app and starts it again on the same storage.</summary>
        protected void Relaunch()
        {
            phone.Dispose();
            phone = Phone.Start(folder);
        }

        protected string Screen => phone.Screen();

        protected string[] Lines => Screen.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

        /// <summary>The open alert's text, or empty.</summary>
        protected string Alert => string.Join(" ", Lines.SkipWhile(l => !l.StartsWith("!! ")).TakeWhile(l => !l.StartsWith("(")));

        protected string[] Rows => Lines.Where(l => l.StartsWith("- ")).ToArray();

        /// <summary>The titles of the side menu's highlighted items.</summary>
        protected string[] Highlighted() => phone.Run(() => ((MenuPage)((RootPage)Application.Current.MainPage).Master).menuList
            .Where(m => m.TextColor == (Color)Application.Current.Resources["PrimaryColor"]).Select(m => m.Title).ToArray());

        protected static JsonObject Member(string email) => Data["members"].AsArray().Select(m => m.AsObject()).First(m => (string)m["email"] == email);

        protected static JsonObject[] Deals => Data["deals"].AsArray().Select(d => d.AsObject()).ToArray();

        protected static JsonObject[] Outlets(JsonObject deal) => deal["locations"]?.AsArray().Select(l => l.AsObject()).ToArray() ?? new JsonObject[0];

        protected static string Row(JsonObject deal) => $"- *{deal["name"]}* | {deal["promotion_short_description"]}";

        /// <summary>Continues as a guest, follows the site's login link and closes the member card shown.</summary>
        protected void SignIn(string email = Aisyah)
        {
            phone.Tap("Continue");
            phone.Open(Login + email);
            phone.Tap("Close");
        }
    }
}
