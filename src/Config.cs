/*
 * Each member property is one entry of Application.Current.Properties keyed by the property's own
 * name, read through Get and written through Save, which also starts a save to storage. A key
 * never written reads as an empty string, false or zero, because Convert turns null into those.
 * Every site URL except the two store links is HOMEPAGE plus a path.
 */
using System;
using Xamarin.Forms;

namespace RenroFen
{
    /// <summary>
    /// App constants and the member's stored values, kept in Application.Current.Properties.
    /// </summary>
    public static class Config
    {
        public enum Tabs { Home, WhatsOn, Me, Partner, StarDeal }
        public enum StarDealTabs { All, NearMe, Filter, MyDeals }

        /// <summary>
        /// Also the start page App hands to RootPage, so changing it moves the start page and every
        /// URL built on it.
        /// </summary>
        public const string HOMEPAGE = "https://www.elredex.example/app/";
        public const string URL_LOGIN = HOMEPAGE + "member-login";
        public const string URL_REGISTER = HOMEPAGE + "member-register";
        // No "member-" here: HomePage.OnNavigated treats member-* pages as signed in.
        public const string URL_ACTIVATE = HOMEPAGE + "activate";
        public const string URL_WHATSON = HOMEPAGE + "whats-on";
        public const string URL_PARTNER = HOMEPAGE + "partners";
        public const string URL_STORE = HOMEPAGE + "stores";
        public const string URL_BRAND = HOMEPAGE + "brands";
        public const string URL_GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=com.elredex.renrofen";
        public const string URL_APP_STORE = "https://apps.apple.com/app/renrofen";

        public const string MENU_FAQ = "FAQ";
        public const string MENU_CONTACT_US = "Contact Us";
        public const string MENU_SHARE_OTHERS = "Share";
        public const string MENU_RATE_US = "Rate Us";
        public const string MENU_LEGAL = "Legal";
        public const string MENU_LOGOUT = "Logout";

        /// <summary>
        /// A null value is stored as "", so for example Username reads "" rather than null after
        /// being set from a missing JSON field.
        /// </summary>
        public static string Username { get => Str(nameof(Username)); set => Save(nameof(Username), value ?? ""); }
        public static string FullName { get => Str(nameof(FullName)); set => Save(nameof(FullName), value ?? ""); }
        public static string Mobile { get => Str(nameof(Mobile)); set => Save(nameof(Mobile), value ?? ""); }
        public static string MembershipTier { get => Str(nameof(MembershipTier)); set => Save(nameof(MembershipTier), value ?? ""); }
        public static string UserId { get => Str(nameof(UserId)); set => Save(nameof(UserId), value ?? ""); }
        public static string CardNumber { get => Str(nameof(CardNumber)); set => Save(nameof(CardNumber), value ?? ""); }
        public static bool HasLoginBefore { get => Convert.ToBoolean(Get(nameof(HasLoginBefore))); set => Save(nameof(HasLoginBefore), value); }
        public static bool HasReadPopup { get => Convert.ToBoolean(Get(nameof(HasReadPopup))); set => Save(nameof(HasReadPopup), value); }
        public static int HasReadPopupYear { get => Convert.ToInt32(Get(nameof(HasReadPopupYear))); set => Save(nameof(HasReadPopupYear), value); }
        public static bool HasReadCampaignTutorial { get => Convert.ToBoolean(Get(nameof(HasReadCampaignTutorial))); set => Save(nameof(HasReadCampaignTutorial), value); }
        public static int HasReadCampaignTutorialYear { get => Convert.ToInt32(Get(nameof(HasReadCampaignTutorialYear))); set => Save(nameof(HasReadCampaignTutorialYear), value); }

        /// <summary>
        /// TryGetValue keeps a key that was never saved from throwing KeyNotFoundException; it
        /// yields null, which Str and the Convert calls in the getters turn into their defaults.
        /// </summary>
        static object Get(string key) => Application.Current.Properties.TryGetValue(key, out var value) ? value : null;

        static string Str(string key) => Convert.ToString(Get(key));

        static void Save(string key, object value)
        {
            Application.Current.Properties[key] = value;
            // The returned Task is not awaited: the setter returns at once, and the new value is
            // readable from Properties before it has been persisted.
            Application.Current.SavePropertiesAsync();
        }
    }
}
