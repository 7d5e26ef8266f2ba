/*
 * Tests of the home screen, for a guest and for a member signing in through the site's
 * member-login link. They cover which links stay in the web view and which leave it, back
 * navigation and the menu highlight, the member card from the toolbar, and the seasonal Rewards
 * summary, checked against data.json with the server's own formula. They also compare the Android
 * service values with the packaged manifest. Most tests start by tapping Continue on the fresh
 * phone that AppTest starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Forms;
using Xunit;

namespace RenroFen.Tests
{
    public class HomeWebViewTests : AppTest
    {
        [Fact]
        public void WebViewFollowsLinksTabAndMenuAndGoesBack()
        {
            phone.Tap("Continue");
            phone.Open(Config.URL_WHATSON);
            Assert.Contains("*What's On*", Screen);
            phone.Open(Config.URL_STORE);
            Assert.Contains("*Home*", Screen);
            // The store link also moves the side menu's highlight, and only to Stores.
            Assert.Equal(new[] { "Stores" }, Highlighted());
            // Back returns to the What's On page rather than leaving the web view.
            phone.Back();
            Assert.Contains($"web {Config.URL_WHATSON} :", Screen);
            Assert.Contains("*What's On*", Screen);
        }

        /// <summary>
        /// Each link is opened from What's On. Site links show under /app/ with the title made by
        /// the server's Page: "/" gives the segment "app" and the title Home, and "stores" is
        /// title-cased to Stores. The maps link opens outside the app, the PDF goes to a viewer,
        /// and the dashboard shows the Me page.
        /// </summary>
        [Theory]
        [InlineData("https://www.google.com/maps", "(Opened https://www.google.com/maps)")]
        [InlineData("https://www.elredex.example/files/menu.pdf", "web file:///android_asset/pdfjs/web/viewer.html?file=http://pdfarchive.example:8008/")]
        [InlineData("https://www.elredex.example/", "web https://www.elredex.example/app/ : Home")]
        [InlineData("https://www.elredex.example/stores", "web https://www.elredex.example/app/stores : Stores")]
        [InlineData("https://www.elredex.example/app/member-dashboard", "*Me*")]
        public void HomeWebViewRoutesLinks(string link, string shown)
        {
            phone.Tap("Continue");
            phone.Open(Config.URL_WHATSON);
            phone.Open(link);
            Assert.Contains(shown, Screen);
        }

        [Fact]
        public void SignInShowsTheCardAndStoresTheMember()
        {
            var member = Member(Aisyah);
            phone.Tap("Continue");
            // The server finds the member by email, sets the member cookie to their id and
            // redirects to the dashboard, where the card's barcode carries the card number.
            phone.Open(Login + Aisyah);
            Assert.Contains($"barcode CODE_128 {member["card_no"]}", Screen);
            Assert.Contains("*Me*", Screen);
            phone.Tap("Close");
            phone.Menu();
            Assert.Contains($"Hello, {member["name"]}", Screen);
            Assert.Contains(Rows, r => r.EndsWith("Logout"));
            // Relaunch keeps the storage folder, so the card showing again means the member was
            // saved on the phone.
            Relaunch();
            Assert.Contains($"barcode CODE_128 {member["card_no"]}", Screen);
            Assert.Contains("Me", Lines);
        }

        [Fact]
        public void ToolbarShowsTheMemberCard()
        {
            phone.Tap("Continue");
            phone.Tap("Member Card");
            Assert.Contains("No member card yet, please log in", Screen);
            phone.Tap("Close");
            // Signing in as a second member checks that the card follows whoever signed in.
            phone.Open(Login + "weiming@mail.example");
            phone.Tap("Close");
            phone.Tap("Member Card");
            var member = Member("weiming@mail.example");
            Assert.Contains((string)member["name"], Lines);
            Assert.Contains($"barcode CODE_128 {member["card_no"]}", Screen);
        }

        [Fact]
        public void RewardsShowInTheirWindowWithTheSummary()
        {
            SignIn();
            var now = DateTime.Now;
            // Rewards is expected from 1 November to 15 February. On 20 February the month is
            // below 3, but the day is 16 or later, so the result is false; any day from March to
            // October is false too.
            var window = (now.Month >= 11 || now.Month < 3) && (now.Month != 2 || now.Day < 16);
            Assert.Equal(window, Screen.Contains("Rewards | Inbox"));
            // Outside the window, the test checks only that the item is missing.
            if (!window)
                return;
            phone.Tap("Rewards");
            Assert.Contains($"carousel 1/{Data["year_end"]["sliders"].AsArray().Count}", Screen);
            phone.Tap("Skip");
            var member = Member(Aisyah);
            var rules = Data["rules"];
            // Same sums as the server's journal figures: with a spend of 250.50 and 100 per
            // journal, 2 are earned; with 1 redeemed, 1 is redeemable and the balance is 50.50.
            decimal spend = (decimal)member["spend"], per = (decimal)rules["rm_per_journal"], earned = Math.Floor(spend / per);
            var summary = Screen;
            Assert.Contains($"*Redeemable Journal as: {Math.Max(0, earned - (decimal)member["journals_redeemed"])}*", summary);
            Assert.Contains($"Your cumulative spend: RM{spend:0.00}", summary);
            Assert.Contains($"You have redeemed: {member["journals_redeemed"]}", summary);
            Assert.Contains($"Your balance: RM{spend - earned * per:0.00}", summary);
            Assert.Contains($"(as at {DateTime.Parse((string)rules["as_at"]):dd MMMMM yyyy})", summary);
            phone.Tap("How it works");
            Assert.Contains("carousel 1/", Screen);
            phone.Tap("Skip");
            phone.Tap("Close");
            Assert.Contains("web https://www.elredex.example/app/member-dashboard :", Screen);
            // Opened a second time, Rewards goes straight to the summary, with a How it works
            // button and no carousel.
            phone.Tap("Rewards");
            Assert.Contains("[How it works]", Screen);
            Assert.DoesNotContain("carousel", Screen);
        }

        [Fact]
        public void AndroidServicesShowTheAppAndItsLogo()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Version name, package and label are compared, in that order, with what INative
            // reports inside phone.Run.
            Assert.Equal(new[] { (string)manifest.Attribute(android + "versionName"), (string)manifest.Attribute("package"), (string)manifest.Element("application").Attribute(android + "label") },
                phone.Run(() => { var native = DependencyService.Get<INative>(); return new[] { native.AppVersionName, native.PackageName, native.AppName }; }));
            SignIn();
            var home = (HomePage)phone.CurrentPage;
            // Member pages from the server end with a script that sets member to the signed-in
            // member's fields, so the name comes back as a JSON string, hence the quotes.
            var name = phone.Run(() => home.FindByName<CustomWebView>("homeWebView").EvaluateJavascript("member.name"));
            Assert.Equal($"\"{Member(Aisyah)["name"]}\"", name.Result);
            // The logo leads the top line on the home page, is gone on Star Deals and returns
            // after going back.
            Assert.StartsWith("[logo", Screen);
            phone.Tap("Star Deals");
            Assert.DoesNotContain("logo", Lines[0]);
            phone.Tap("Back To Home Page");
            Assert.StartsWith("[logo", Screen);
        }
    }
}
