/*
 * Draws a four-tab bar for the deals section and switches between its pages. The selected tab
 * lives in the static BasePage.SelectedStarDealTab, so each new bar highlights the tab chosen on
 * the one before it. Every tab handler records its tab and repaints the highlight. It then
 * replaces the application's main page with a new navigation page around a fresh deals page, which
 * discards the previous navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RenroFen.StarDeals;
using Flurl.Http;
using Flurl;
using Newtonsoft.Json;
using RenroFen.Model;
using Acr.UserDialogs;

namespace RenroFen.StarDeals
{
    public partial class TopBar : Grid
    {
        public TopBar()
        {
            InitializeComponent();
            SetSelectedTab();
        }

        /// <summary>
        /// When the sender is a StarDealCategory, it is passed to the all-deals page; any other
        /// sender opens the unfiltered page.
        /// </summary>
        public void OnTab1(object sender, EventArgs e)
        {
            BasePage.SelectedStarDealTab = Config.StarDealTabs.All;
            SetSelectedTab();

            AllDealsPage destinationPage;

            // GetType equality matches the exact type only, so a subclass of StarDealCategory
            // takes the unfiltered branch. A null sender throws here.
            if(sender.GetType() == typeof(StarDealCategory)){
                destinationPage = new AllDealsPage((StarDealCategory)sender);
            } else {
                destinationPage = new AllDealsPage();
            } 

            NavigationPage nextDestination = new NavigationPage(destinationPage);
            navigateTo(nextDestination);
        }

        void OnTab2(object sender, EventArgs e)
        {
            BasePage.SelectedStarDealTab = Config.StarDealTabs.NearMe;
            SetSelectedTab();

            navigateTo(new NavigationPage(new DealsNearMePage()));
        }

        void OnTab3(object sender, EventArgs e)
        {
            BasePage.SelectedStarDealTab = Config.StarDealTabs.Filter;
            SetSelectedTab();

            navigateTo(new NavigationPage(new DealFilterPage()));
        }

        public void OnTab4(object sender, EventArgs e)
        {
            BasePage.SelectedStarDealTab = Config.StarDealTabs.MyDeals;
            SetSelectedTab();

            navigateTo(new NavigationPage(new MyDealsPage()));
        }

        /// <summary>
        /// Highlight colour for the selected tab, parsed with Color.FromHex each time the highlight
        /// is repainted.
        /// </summary>
        string selectedBackgroundColor = "#e0e0e0";
        void SetSelectedTab()
        {
            // Every tab is reset first, so exactly one tab stays highlighted after any change.
            tab1Layout.BackgroundColor = Color.White;
            tab2Layout.BackgroundColor = Color.White;
            tab3Layout.BackgroundColor = Color.White;
            tab4Layout.BackgroundColor = Color.White;

            tab1Label.FontAttributes = FontAttributes.None;
            tab2Label.FontAttributes = FontAttributes.None;
            tab3Label.FontAttributes = FontAttributes.None;
            tab4Label.FontAttributes = FontAttributes.None;

            if (BasePage.SelectedStarDealTab == Config.StarDealTabs.NearMe)
            {
                tab2Layout.BackgroundColor = Color.FromHex(selectedBackgroundColor);
                tab2Label.FontAttributes = FontAttributes.Bold;
            }
            else if (BasePage.SelectedStarDealTab == Config.StarDealTabs.Filter)
            {
                tab3Layout.BackgroundColor = Color.FromHex(selectedBackgroundColor);
                tab3Label.FontAttributes = FontAttributes.Bold;
            }
            else if (BasePage.SelectedStarDealTab == Config.StarDealTabs.MyDeals)
            {
                tab4Layout.BackgroundColor = Color.FromHex(selectedBackgroundColor);
                tab4Label.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                // All, and any value not matched above, highlights the first tab.
                tab1Layout.BackgroundColor = Color.FromHex(selectedBackgroundColor);
                tab1Label.FontAttributes = FontAttributes.Bold;
            }

        }

        private void navigateTo(NavigationPage destinationPage){
            // The "PrimaryColor" key must exist in the application resources, or the indexer
            // throws before the page is swapped.
            destinationPage.BarTextColor = (Color)Application.Current.Resources["PrimaryColor"];
            // Assigning MainPage replaces the whole page tree rather than pushing onto it, so
            // there is no back navigation to the previous deals page.
            Application.Current.MainPage = destinationPage;
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetTitleIcon(this, "");
            }
            else
            {
                DependencyService.Get<INative>().ShowToolbarIcon(false);
            }
        }
    }
}
