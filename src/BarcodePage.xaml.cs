/*
 * Shows the member card as a popup. It shows the stored full name, card number and a barcode of
 * that number, or a log-in prompt with the card hidden when no card number is stored. When opened
 * with fromToolbar false while no Username is stored, each appearance reads the member object from
 * the home page's web view. It then saves the member's fields into Config, updates the side menu's
 * profile and shows the card again.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace RenroFen
{
    /// <summary>
    /// The member card. Shown by the app itself (not from the toolbar) right after a sign-in, it
    /// first reads the signed-in member from the home web view's page.
    /// </summary>
    public partial class BarcodePage : PopupPage
    {
        bool fromToolbar;

        public BarcodePage(bool fromToolbar)
        {
            InitializeComponent();
            this.fromToolbar = fromToolbar;
            ShowCard();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A member whose email is missing is saved with an empty Username, so every later
            // appearance reads the web view again.
            if (fromToolbar || !string.IsNullOrEmpty(Config.Username))
                return;

            try
            {
                // The casts need a RootPage main page whose Detail is a NavigationPage rooted at a
                // HomePage; otherwise a cast or homePage.homeWebView throws and the catch leaves
                // the card as it was.
                var root = (RootPage)Application.Current.MainPage;
                var homePage = ((NavigationPage)root.Detail).RootPage as HomePage;
                // Android hands back the result JSON-encoded: a quoted string, or "null".
                var json = JsonConvert.DeserializeObject<string>(await homePage.homeWebView.EvaluateJavascript("JSON.stringify(member)"));
                // A script result of null means the page has no member object, and Config is left
                // untouched.
                if (json == null)
                    return;

                var member = JObject.Parse(json);
                Config.UserId = (string)member["id"];
                Config.CardNumber = (string)member["card_no"];
                Config.Username = (string)member["email"];
                Config.FullName = (string)member["name"];
                Config.Mobile = (string)member["mobile"];
                Config.MembershipTier = (string)member["tier"];
                ((MenuPage)root.Master).UpdateProfile();
                ShowCard();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void ShowCard()
        {
            var hasCard = !string.IsNullOrEmpty(Config.CardNumber);
            nameLabel.Text = hasCard ? Config.FullName : "No member card yet, please log in";
            cardView.IsVisible = hasCard;
            cardLabel.Text = Config.CardNumber;
            barcode.BarcodeValue = hasCard ? Config.CardNumber : null;
        }

        async void OnClose(object sender, EventArgs e)
        {
            if (PopupNavigation.Instance.PopupStack.Contains(this))
                await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
