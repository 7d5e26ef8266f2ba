/*
 * Shows the visible menu items under a profile header that depends on whether a user is signed in.
 * menuList holds every item, hidden ones included, and the list view is bound to a filtered query
 * that UpdateListView rebuilds. RootPage calls UpdateProfile again after logout to swap the header
 * and drop the logout item.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RenroFen
{
    public partial class MenuPage : ContentPage
    {
        public ListView Menu { get; set; }
        /// <summary>
        /// RootPage and BottomTabBar read this list to find entries by URL or title.
        /// </summary>
        public ObservableCollection<MenuItem> menuList;

        public MenuPage()
        {
            InitializeComponent();
            menuListView.BackgroundColor = (Color)Application.Current.Resources["MenuBackgroundColor"];
            menuList = new MenuListData();

            UpdateListView();

            Menu = menuListView;
            UpdateProfile();
        }

        /// <summary>
        /// Requires the main page to be a RootPage. The item built here is not in menuList and only
        /// carries the login URL for NavigateTo to load.
        /// </summary>
        void OnLogin(object sender, EventArgs e)
        {
            RootPage root = (RootPage)Application.Current.MainPage;
            root.NavigateTo(new MenuItem { Title = "Login", TargetUrl = Config.URL_LOGIN });
        }

        void OnRegister(object sender, EventArgs e)
        {
            RootPage root = (RootPage)Application.Current.MainPage;
            root.NavigateTo(new MenuItem { Title = "Register", TargetUrl = Config.URL_REGISTER });
        }

        void UpdateListView()
        {
            // The filtered query raises no change notifications of its own, so it is reassigned
            // after every change to menuList to refresh the view.
            menuListView.ItemsSource = menuList.Where(m => m.Hidden == false);
        }

        public void UpdateProfile()
        {
            notLoggedInLayout.IsVisible = false;
            loggedInLayout.IsVisible = false;

            if (!String.IsNullOrEmpty(Config.Username))
            {
                loggedInLayout.IsVisible = true;
                nameLabel.Text = String.Format("Hello, {0}", Config.FullName);

                // Styling based on Tier
                switch (Config.MembershipTier.ToLower())
                {
                    case "diamond":
                        {
                            loggedInLayout.BackgroundColor = Color.FromHex("#160b51");
                            nameLabel.TextColor = Color.FromHex("#ffffff");
                        }
                        break;
                    case "platinum":
                        {
                            loggedInLayout.BackgroundColor = Color.FromHex("#d4d2c9");
                            nameLabel.TextColor = Color.FromHex("#776c62");
                        }
                        break;
                    default:
                        {
                            loggedInLayout.BackgroundColor = Color.FromHex("#f6ce6a");
                            nameLabel.TextColor = Color.FromHex("#90591f");
                        }
                        break;
                }

                // Checks by title, so repeated calls while signed in add the logout item only
                // once.
                if (menuList.FirstOrDefault(m => m.Title.Equals(Config.MENU_LOGOUT)) == null)
                {
                    var logout = new MenuItem() { Title = Config.MENU_LOGOUT, IconSource = "logout", ShowInHome = false, TargetUrl = "" };
                    menuList.Add(logout);
                }
            }
            else
            {
                notLoggedInLayout.IsVisible = true;
                // When no logout item exists, FirstOrDefault gives null and Remove returns false
                // without changing the list.
                menuList.Remove(menuList.FirstOrDefault(m => m.Title.Equals(Config.MENU_LOGOUT)));
            }

            UpdateListView();
        }
    }
}
