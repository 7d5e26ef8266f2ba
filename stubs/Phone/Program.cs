// The start: boots the app on the stand-in phone and reads one command a line.
using System;
using System.IO;
using System.Linq;
using RenroFen.Server;
using StandIn;

namespace RenroFen.PhoneConsole
{
    static class Program
    {
        const string Help = "commands: tap X | type X text | back | menu | open URL | gps LAT LON | gps off | screen | quit";

        static void Main(string[] args)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("RENROFEN_SERVER")))
            {
                var server = RetailerServer.Create(new[] { "--Logging:LogLevel:Default=Warning" });
                server.Urls.Add("http://127.0.0.1:0");
                server.StartAsync().Wait();
                Environment.SetEnvironmentVariable("RENROFEN_SERVER", server.Urls.First());
            }
            var storage = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "renrofen-phone");
            // The app's own console output is its log, like Android's logcat: it goes to stderr.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            using (var phone = Phone.Start(storage))
            {
                screen.WriteLine(Help);
                screen.Write(phone.Screen());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0) continue;
                    var rest = line.Trim().Substring(words[0].Length).Trim();
                    try
                    {
                        switch (words[0])
                        {
                            case "quit": return;
                            case "tap": phone.Tap(rest); break;
                            case "type": phone.Type(words[1], words.Length > 2 ? words[2] : ""); break;
                            case "back": phone.Back(); break;
                            case "menu": phone.Menu(); break;
                            case "open": phone.Open(rest); break;
                            case "gps" when rest == "off": phone.GpsOff(); break;
                            case "gps": phone.SetGps(double.Parse(words[1]), double.Parse(words[2])); break;
                            case "screen": break;
                            default: screen.WriteLine(Help); continue;
                        }
                    }
                    catch (Exception e) when (!(e is TimeoutException))
                    {
                        Console.Error.WriteLine(e);
                        screen.WriteLine("?? " + e.Message);
                    }
                    screen.WriteLine("----");
                    screen.Write(phone.Screen());
                }
            }
        }
    }
}
