/*
 * Builds the fixed side-menu contents, in order, when the collection is created. Entries with a
 * non-empty TargetUrl open that page. Entries with an empty TargetUrl are recognised by title in
 * RootPage.NavigateTo and run an action instead. Hidden keeps the three tab destinations out of
 * the visible menu while leaving them findable by URL.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace RenroFen
{
    public class MenuListData : ObservableCollection<MenuItem>
    {
        public MenuListData()
        {
            Add(new MenuItem()
            {
                Title = "Stores",
                ShowInHome = true,
                TargetUrl = Config.URL_STORE,
                IconSource = "store"
            });
            Add(new MenuItem()
            {
                Title = "Brand",
                ShowInHome = true,
                TargetUrl = Config.URL_BRAND,
                IconSource = "brand"
            });
            Add(new MenuItem()
            {
                Title = "Website",
                ShowInHome = false,
                TargetUrl = "https://www.retailer.example",
                IconSource = "website"
            });
            // TargetUrl is empty, so RootPage.NavigateTo matches this entry by title, pushes its
            // own page and loads no URL.
            Add(new MenuItem()
            {
                Title = Config.MENU_FAQ,
                ShowInHome = true,
                TargetUrl = "",
                IconSource = "contact"
            });
            Add(new MenuItem()
            {
                Title = Config.MENU_CONTACT_US,
                ShowInHome = true,
                TargetUrl = "",
                IconSource = "letter"
            });
            // The share entry exists only on Android, so the list is one item shorter on other
            // platforms.
            if (Device.RuntimePlatform == Device.Android)
            {
                Add(new MenuItem()
                {
                    Title = Config.MENU_SHARE_OTHERS,
                    ShowInHome = true,
                    TargetUrl = "",
                    IconSource = "share"
                });
            }
            Add(new MenuItem()
            {
                Title = Config.MENU_RATE_US,
                ShowInHome = false,
                TargetUrl = "",
                IconSource = "rate"
            });
            Add(new MenuItem()
            {
                Title = Config.MENU_LEGAL,
                ShowInHome = false,
                TargetUrl = "",
                IconSource = "legal"
            });
            // Hidden from the list view but still in the collection, so BottomTabBar.navigateTo
            // and RootPage.NavigateTo can find it by TargetUrl and move its highlight.
            Add(new MenuItem()
            {
                Title = "Home",
                ShowInHome = false,
                TargetUrl = Config.HOMEPAGE,
                IconSource = "home",
                Hidden = true
            });
            Add(new MenuItem()
            {
                Title = "What's On",
                ShowInHome = false,
                TargetUrl = Config.URL_WHATSON,
                IconSource = "whatson",
                Hidden = true
            });
            Add(new MenuItem()
            {
                Title = "Partners",
                ShowInHome = false,
                TargetUrl = Config.URL_PARTNER,
                IconSource = "partner",
                Hidden = true
            });
        }
    }
}
