/*
 * The master page is the side menu, and the detail page is a navigation stack rooted in a
 * HomePage. NavigateTo serves menu selections, tab bar lookups, home tiles and login links. It
 * first moves the highlight, then either runs an action chosen by title or loads the item's
 * TargetUrl into the HomePage. The Popped handler redraws an unread-message badge on the root
 * page.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RenroFen
{
    public class RootPage : MasterDetailPage
    {
        MenuPage menuPage;
        NavigationPage naviPage;
        public MenuItem selectedMenu;
        /// <summary>
        /// A static count read when a page is popped; only values above zero draw a badge.
        /// </summary>
        public static int TotalUnreadMessage = 0;

        public RootPage(string url)
        {
            SetHomePage(url);

            menuPage = new MenuPage();

            Master = menuPage;

            // Clearing SelectedItem lets the same item be picked again. The second event it raises
            // carries null, and the check ignores it.
            menuPage.Menu.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null && e.SelectedItem.GetType() == typeof(MenuItem))
                {
                    NavigateTo((MenuItem)e.SelectedItem);
                }

                menuPage.Menu.SelectedItem = null;
            };

            MasterBehavior = MasterBehavior.SplitOnPortrait;
        }

        public async void NavigateTo(MenuItem menu)
        {
            // These three titles push a separate page, so the previous item keeps its highlight
            // and selectedMenu stays unchanged.
            var keepsHighlight = menu.Title.Equals(Config.MENU_LEGAL) 
                || menu.Title.Equals(Config.MENU_CONTACT_US) 
                || menu.Title.Equals(Config.MENU_FAQ);

            if (selectedMenu != null && !keepsHighlight)
            {
                selectedMenu.SetColors(false);
            }

            // Before any selection, the home entry counts as selected and is reset. The lookup
            // needs MenuListData to hold an item with the home URL.
            if (selectedMenu == null && !keepsHighlight)
            {
                var homeMenu = menuPage.menuList.FirstOrDefault(m => m.TargetUrl.Equals(Config.HOMEPAGE));
                homeMenu.SetColors(false);
            }

            if (!keepsHighlight)
            {
                selectedMenu = menu;
                selectedMenu.SetColors(true);
            }

            // Captured before any push below, so the final check sees the page that was on top
            // when the item was chosen.
            var currentPage = naviPage.CurrentPage;

            if (menu.TargetUrl == "https://www.retailer.example")
            {
                await Launcher.OpenAsync(new System.Uri("https://www.retailer.example"));
                // Returning here stops the final SetURL from also loading the site in the web view.
                IsPresented = false;
                return;
            }

            if (menu.Title.Equals(Config.MENU_FAQ))
            {
                var url = $"{DependencyService.Get<INative>().BaseUrl}/FAQ.html";
                await naviPage.Navigation.PushAsync(new WebViewPage(url, Config.MENU_FAQ));
            }

            if (menu.Title.Equals(Config.MENU_CONTACT_US))
            {
                await naviPage.Navigation.PushAsync(new ContactUsPage());
            }

            if (menu.Title.Equals(Config.MENU_LEGAL))
            {
                await naviPage.Navigation.PushAsync(new LegalPage());
            }

            if (menu.Title.Equals(Config.MENU_SHARE_OTHERS))
            {
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = Device.RuntimePlatform == Device.Android ? Config.URL_GOOGLE_PLAY : Config.URL_APP_STORE,
                    Title = "RenroFen",
                    Text = "You should check out RenroFen App!"
                });
            }

            if (menu.Title.Equals(Config.MENU_RATE_US))
            {
                await Launcher.OpenAsync(new System.Uri(Device.RuntimePlatform == Device.Android ? Config.URL_GOOGLE_PLAY : Config.URL_APP_STORE));
            }

            if (menu.Title.Equals(Config.MENU_LOGOUT))
            {
                // Logout runs on the HomePage at the root of the stack, also when another page is
                // pushed on top of it.
                HomePage webPage = (HomePage)naviPage.RootPage;
                webPage.DoLogout();
                menuPage.UpdateProfile();
            }

            // Only a HomePage on top receives the URL. Action entries have an empty TargetUrl and
            // are skipped, and a URL item chosen while another page is pushed loads nothing.
            if (currentPage.GetType() == typeof(HomePage) && !String.IsNullOrEmpty(menu.TargetUrl))
            {
                ((HomePage)currentPage).SetURL(menu.TargetUrl);
            }
            IsPresented = false;
        }

        void SetHomePage(string url)
        {
            naviPage = new NavigationPage(new HomePage(url, "Elredex", false));
            naviPage.Style = (Style)Application.Current.Resources["NaviBarStyle"];
            naviPage.Popped += NavigationPage_Popped;
            Detail = naviPage;

            if (!String.IsNullOrEmpty(Config.Username))
            {
                // A signed-in user gets a popup barcode page as soon as the shell is built.
                PopupNavigation.Instance.PushAsync(new BarcodePage(false), true);
            }
        }

        void NavigationPage_Popped(object sender, NavigationEventArgs e)
        {
            // Redraws the badge only when the root page has toolbar items and there are unread
            // messages. The overlay argument is 1 on iOS or when a toolbar item has priority 0,
            // and 0 otherwise.
            if (naviPage.RootPage.ToolbarItems.Any())
            {
                if (TotalUnreadMessage > 0)
                {
                    var shouldOverlay = naviPage.RootPage.ToolbarItems.FirstOrDefault(ti => ti.Priority == 0) != null || Device.RuntimePlatform == Device.iOS;
                    DependencyService.Get<INative>().SetBadge(naviPage.RootPage, shouldOverlay ? 1 : 0, TotalUnreadMessage.ToString(), Color.Red, Color.White);
                }
            }
        }
    }
}
