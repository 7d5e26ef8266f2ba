/*
 * Checks the app's entry points: the welcome page buttons, every side menu item, the bottom tabs,
 * logout, and the two-column home menu built from the side menu items. Tests act through the
 * simulated phone and read Screen, Alert and Lines. The home menu tests also reach into the page
 * tree on the UI thread through phone.Run. Pages opened as web content appear on screen as "web"
 * followed by their address and title.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace RenroFen.Tests
{
    public class StartAndMenuTests : AppTest
    {
        /// <summary>
        /// Each welcome page button opens its own address in the web view; Continue goes to the
        /// home page as a guest.
        /// </summary>
        [Theory]
        [InlineData("Continue", Config.HOMEPAGE)]
        [InlineData("Login", Config.URL_LOGIN)]
        [InlineData("Register", Config.URL_REGISTER)]
        [InlineData("Activate", Config.URL_ACTIVATE)]
        public void FirstLaunchWelcomesThenOpensTheHome(string button, string url)
        {
            Assert.Contains("[Continue]", Screen);
            phone.Tap(button);
            Assert.Contains($"web {url} :", Screen);
        }

        [Fact]
        public void SideMenuOpensEachItem()
        {
            phone.Tap("Continue");
            phone.Menu();
            phone.Tap("Brand");
            Assert.Contains("web https://www.elredex.example/app/brands : Brands", Screen);
            // Only the tapped item is highlighted in the menu.
            Assert.Equal(new[] { "Brand" }, Highlighted());
            phone.Menu();
            phone.Tap("Stores");
            Assert.Contains("web https://www.elredex.example/app/stores : Stores", Screen);
            phone.Menu();
            phone.Tap("Website");
            Assert.Contains("(Opened https://www.retailer.example/)", Screen);
            phone.Menu();
            // Website is tapped a second time to check that opening the external browser again
            // still works.
            phone.Tap("Website");
            Assert.Contains("(Opened https://www.retailer.example/)", Screen);
            phone.Menu();
            phone.Tap("Share");
            Assert.Contains($"(Share: You should check out RenroFen App! {Config.URL_GOOGLE_PLAY})", Screen);
            phone.Menu();
            phone.Tap("Rate Us");
            Assert.Contains($"(Opened {Config.URL_GOOGLE_PLAY})", Screen);
            phone.Menu();
            phone.Tap("FAQ");
            Assert.Contains("web file:///android_asset/FAQ.html : Frequently Asked Questions", Screen);
            // FAQ is left with its Close button. Contact Us opens an email composer with an empty
            // subject, and Legal opens tabs with T&C selected.
            phone.Tap("Close");
            phone.Menu();
            phone.Tap("Contact Us");
            Assert.Contains("<Subject: >", Screen);
            phone.Back();
            phone.Menu();
            phone.Tap("Legal");
            Assert.Contains("tabs: *T&C* | Policy", Screen);
            Assert.Contains("web https://www.elredex.com.my/app/tnc :", Screen);
            phone.Back();
            phone.Menu();
            phone.Tap("Register");
            Assert.Contains($"web {Config.URL_REGISTER} :", Screen);
        }

        [Fact]
        public void BottomTabsOpenTheirPages()
        {
            phone.Tap("Continue");
            phone.Tap("What's On");
            Assert.Contains($"web {Config.URL_WHATSON} :", Screen);
            Assert.Contains("*What's On*", Screen);
            phone.Tap("Partners");
            Assert.Contains($"web {Config.URL_PARTNER} :", Screen);
            // The Guest tab leads back to the welcome page, and Back returns to the tabs.
            phone.Tap("Guest");
            Assert.Contains("[Continue]", Screen);
            phone.Back();
            phone.Tap("Star Deals");
            Assert.Contains("*All Deals*", Screen);
            phone.Tap("Back To Home Page");
            // Opening the login link for the test member signs in and shows the member card. Close
            // dismisses the card before the Home and Me tabs are checked.
            phone.Open(Login + Aisyah);
            phone.Tap("Close");
            phone.Tap("Home");
            Assert.Contains($"web {Config.HOMEPAGE} :", Screen);
            phone.Tap("Me");
            Assert.Contains("web https://www.elredex.example/app/member-dashboard :", Screen);
        }

        [Fact]
        public void LogoutForgetsTheMember()
        {
            SignIn();
            phone.Menu();
            phone.Tap("FAQ");
            phone.Menu();
            // Logging out while the FAQ is open leaves the FAQ showing; the home page underneath
            // then shows Guest.
            phone.Tap("Logout");
            Assert.Contains("== FAQ ==", Screen);
            phone.Back();
            Assert.Contains($"web {Config.HOMEPAGE} :", Screen);
            Assert.Contains("Guest", Lines);
            phone.Menu();
            // The menu text is captured once, so both checks read the same snapshot.
            var menu = Screen;
            Assert.Contains("[Login]", menu);
            Assert.DoesNotContain("Logout", menu);
            phone.Back();
            phone.Tap("Member Card");
            Assert.Contains("No member card yet, please log in", Screen);
            phone.Tap("Close");
            // Opening the dashboard directly no longer shows a member greeting.
            phone.Open("https://www.elredex.example/app/member-dashboard");
            Assert.DoesNotContain("Welcome, ", Screen);
        }

        [Fact]
        public void HomeMenuPairsItemsAndCardZooms()
        {
            phone.Tap("Continue");
            // The home menu is built from the root page's side menu items minus hidden ones, and
            // ModelPairs groups them two to a row in order.
            var pairs = phone.Run(() => new HomeMenu(((MenuPage)((RootPage)Application.Current.MainPage).Master).menuList.Where(m => !m.Hidden).ToList()).ModelPairs);
            Assert.Equal(new[] { "Stores/Brand", "Website/FAQ", "Contact Us/Share", "Rate Us/Legal" }, pairs.Select(p => p.Item1.Title + "/" + p.Item2.Title));
            // The tap command opens the item it is given, so passing Item2 of the first pair opens
            // Brand, not Stores.
            phone.Run(() => pairs[0].TapCommand.Execute(pairs[0].Item2));
            Assert.Contains("web https://www.elredex.example/app/brands :", Screen);
            phone.Open(Login + Aisyah);
            var card = (BarcodePage)phone.CurrentPage;
            phone.Run(() =>
            {
                var zoom = card.FindByName<PinchToZoomContainer>("cardView");
                var pinch = zoom.GestureRecognizers.OfType<PinchGestureRecognizer>().Single();
                // A pinch of scale 1.5 at the centre of the card view must leave the card zoomed
                // to 1.5.
                pinch.SendPinchStarted(zoom, new Point(0.5, 0.5));
                pinch.SendPinch(zoom, 1.5, new Point(0.5, 0.5));
                pinch.SendPinchEnded(zoom);
            });
            Assert.Contains("zoom 1.5", Screen);
        }

        [Fact]
        public void HomeMenuPadsAnOddCount()
        {
            // With five items, the last pair's second entry has no title, so it shows as "item
            // 5/".
            var pairs = phone.Run(() => new HomeMenu(Enumerable.Range(1, 5).Select(i => new MenuItem { Title = "item " + i }).ToList()).ModelPairs);
            Assert.Equal(new[] { "item 1/item 2", "item 3/item 4", "item 5/" }, pairs.Select(p => p.Item1.Title + "/" + p.Item2.Title));
        }

        [Fact]
        public void GuestTapsOpenTheWelcomePage()
        {
            // As a guest, tapping Inbox, My Deals or saving a deal each sends the user to the
            // welcome page.
            phone.Tap("Continue");
            phone.Tap("Inbox");
            Assert.Contains("[Continue]", Screen);
            phone.Back();
            phone.Tap("Star Deals");
            phone.Tap("My Deals");
            Assert.Contains("[Continue]", Screen);
            phone.Back();
            phone.Tap("All Deals");
            phone.Tap((string)Deals[0]["name"]);
            phone.Tap("I want this Deal !");
            Assert.Contains("[Continue]", Screen);
        }
    }
}
