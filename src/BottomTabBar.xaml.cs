/*
 * A bottom bar of tab buttons. Each handler records the chosen tab in a shared static field,
 * repaints the tab labels and icons, and then sends the app to a page. Navigation reuses the
 * current RootPage when it is the main page, opening the menu entry whose target matches.
 * Otherwise it replaces the main page with a new RootPage on that URL. SetProfileTab can be called
 * from outside to switch the third tab's wording between guest and member.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace RenroFen
{
    public partial class BottomTabBar : Grid
    {
        /// <summary>
        /// Static, so a bar built on a newly created page starts with the same tab highlighted as
        /// the last one picked anywhere; the first value is Home.
        /// </summary>
        public static Config.Tabs SelectedTab = Config.Tabs.Home;

        public BottomTabBar()
        {
            InitializeComponent();
            SetProfileTab();
            SetSelectedTab();
        }

        /// <summary>
        /// The field is set before repainting, so the Home tab is drawn highlighted before
        /// navigation begins.
        /// </summary>
        void OnTab1(object sender, EventArgs e)
        {
            SelectedTab = Config.Tabs.Home;
            SetSelectedTab();
            navigateTo(Config.HOMEPAGE);
        }

        void OnTab2(object sender, EventArgs e)
        {
            SelectedTab = Config.Tabs.WhatsOn;
            SetSelectedTab();
            navigateTo(Config.URL_WHATSON);
        }

        /// <summary>
        /// Leaves SelectedTab unchanged. A signed-in user gets the dashboard URL, loaded into the
        /// existing HomePage or a fresh RootPage. A guest gets the welcome page pushed as a modal
        /// instead.
        /// </summary>
        void OnTab3(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(Config.Username))
            {
                var url = "https://www.elredex.example/app/member-dashboard";
                var currentPage = Application.Current.MainPage;
                if (currentPage.GetType() == typeof(RootPage))
                {
                    // Uses the stack's root, not its current page, so the URL goes to the HomePage
                    // even when other pages are pushed above it.
                    var naviPage = ((RootPage)Application.Current.MainPage).Detail as NavigationPage;
                    var homePage = naviPage.RootPage as HomePage;

                    homePage.SetURL(url);
                }
                else
                {
                    Application.Current.MainPage = new RootPage(url);
                }
            }
            else
            {
                Navigation.PushModalAsync(new WelcomePage(false));
            }
        }

        void OnTab4(object sender, EventArgs e)
        {
            SelectedTab = Config.Tabs.Partner;
            SetSelectedTab();
            navigateTo(Config.URL_PARTNER);
        }

        /// <summary>
        /// StarDeal has no branch in SetSelectedTab, so all four tabs are drawn plain here. The
        /// whole main page, RootPage and menu included, is replaced by a navigation page over the
        /// deals list.
        /// </summary>
        void OnTab5(object sender, EventArgs e)
        {

            SelectedTab = Config.Tabs.StarDeal;
            SetSelectedTab();
            var naviPage = new NavigationPage(new StarDeals.AllDealsPage());
            naviPage.BarTextColor = (Color)Application.Current.Resources["PrimaryColor"];
            Application.Current.MainPage = naviPage;

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetTitleIcon(this, "");
            }
            else
            {
                DependencyService.Get<INative>().ShowToolbarIcon(false);
            }
        }

        /// <summary>
        /// Resets all four tabs to black and normal weight, then colors and bolds only the tab that
        /// matches SelectedTab. A value with no branch leaves every tab plain.
        /// </summary>
        void SetSelectedTab()
        {
            tab1Label.TextColor = Color.Black;
            tab2Label.TextColor = Color.Black;
            tab3Label.TextColor = Color.Black;
            tab4Label.TextColor = Color.Black;

            tab1Label.FontAttributes = FontAttributes.None;
            tab2Label.FontAttributes = FontAttributes.None;
            tab3Label.FontAttributes = FontAttributes.None;
            tab4Label.FontAttributes = FontAttributes.None;

            tab1Image.Foreground = Color.Black;
            tab2Image.Foreground = Color.Black;
            tab3Image.Foreground = Color.Black;
            tab4Image.Foreground = Color.Black;

            if (SelectedTab == Config.Tabs.Home)
            {
                tab1Label.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                tab1Label.FontAttributes = FontAttributes.Bold;
                tab1Image.Foreground = (Color)Application.Current.Resources["PrimaryColor"];
            }
            else if (SelectedTab == Config.Tabs.WhatsOn)
            {
                tab2Label.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                tab2Label.FontAttributes = FontAttributes.Bold;
                tab2Image.Foreground = (Color)Application.Current.Resources["PrimaryColor"];
            }
            else if (SelectedTab == Config.Tabs.Me)
            {
                tab3Label.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                tab3Label.FontAttributes = FontAttributes.Bold;
                tab3Image.Foreground = (Color)Application.Current.Resources["PrimaryColor"];
            }
            else if (SelectedTab == Config.Tabs.Partner)
            {
                tab4Label.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                tab4Label.FontAttributes = FontAttributes.Bold;
                tab4Image.Foreground = (Color)Application.Current.Resources["PrimaryColor"];
            }
        }

        /// <summary>
        /// If a RootPage is showing, finds its menu entry whose TargetUrl equals url and lets
        /// RootPage.NavigateTo move the highlight and load the page. The hidden Home, What's On and
        /// Partners entries in MenuListData carry these URLs, so the lookup finds them. Otherwise a
        /// new RootPage opened on url becomes the main page.
        /// </summary>
        void navigateTo(string url)
        {
            var currentPage = Application.Current.MainPage;
            if (currentPage.GetType() == typeof(RootPage))
            {
                RootPage root = (RootPage)Application.Current.MainPage;
                var menus = ((MenuPage)root.Master).menuList;
                var selectedMenu = menus.FirstOrDefault(m => m.TargetUrl.Equals(url));
                root.NavigateTo(selectedMenu);
            }
            else
            {
                Application.Current.MainPage = new RootPage(url);
            }
        }

        /// <summary>
        /// Shows "Me" when a username is stored or force is true, and "Guest" otherwise. It then
        /// repaints so the label keeps the current highlight.
        /// </summary>
        public void SetProfileTab(bool force = false)
        {
            tab3Label.Text = "Guest";
            if (!string.IsNullOrEmpty(Config.Username) || force)
            {
                tab3Label.Text = "Me";
            } 

            SetSelectedTab();
        }
    }
}
