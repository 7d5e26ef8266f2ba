/*
 * Android entry activity: it sets the toolbar layout, then initialises Xamarin.Forms,
 * Xamarin.Essentials, Acr.UserDialogs, Rg.Plugins.Popup and CurrentActivity with this activity
 * before loading App.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace RenroFen.Droid
{
    /// <summary>
    /// The listed ConfigurationChanges (rotation, screen size and layout, UI mode) are handled in
    /// place, so Android does not recreate the activity and rerun OnCreate on them.
    /// </summary>
    [Activity(Label = "RenroFen", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The toolbar layout holds the logo that NativeHelper shows or hides.
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            UserDialogs.Init(this);
            Rg.Plugins.Popup.Popup.Init(this);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            LoadApplication(new App());
        }
    }
}
