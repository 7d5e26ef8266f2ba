/*
 * Supplies the Android side of INative, registered with Xamarin.Forms DependencyService so shared
 * code can resolve it. Members read app metadata through the package manager, clear web view
 * cookies and report the asset base URL. Others use the current activity from CrossCurrentActivity
 * to toggle the toolbar logo, open location settings or draw a badge on a toolbar menu item.
 */
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Views;
using AndroidX.AppCompat.App;
using RenroFen;
using RenroFen.Droid;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Webkit;
using Application = Android.App.Application;
using Color = Xamarin.Forms.Color;

[assembly: Dependency (typeof (NativeHelper))]

namespace RenroFen.Droid
{
	public class NativeHelper : INative
	{
		public string AppVersionName {
			get {
				Android.Content.Context context = global::Xamarin.Forms.Forms.Context;
				return context.PackageManager.GetPackageInfo (context.PackageName, 0).VersionName;
			}
		}

		public string PackageName {
			get => Application.Context.PackageName;
		}

		public string AppName {
			get {
				Android.Content.Context context = global::Xamarin.Forms.Forms.Context;
				ApplicationInfo appInfo = context.ApplicationInfo;
				return appInfo.LoadLabel (context.PackageManager);
			}
		}

		public void ClearWebViewCookie()
		{
			CookieManager cookieMgr = CookieManager.Instance;
			cookieMgr.RemoveAllCookie();
		}

		public string BaseUrl {
			// Android serves files from the app's assets folder under this URL prefix, so pages
			// loaded relative to it come from the installed package.
			get => "file:///android_asset";
		}

		public bool NetworkReachable
		{
			get => true;
		}

		public void ShowToolbarIcon (bool visible)
		{
			var currentActivity = CrossCurrentActivity.Current.Activity as AppCompatActivity;
			Android.Widget.ImageView logo = (Android.Widget.ImageView)currentActivity.FindViewById (Resource.Id.mainLogo);

			if (logo != null) {
				logo.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public void OpenLocationSettings ()
		{
			var currentActivity = CrossCurrentActivity.Current.Activity as AppCompatActivity;
			LocationManager manager = (LocationManager)currentActivity.GetSystemService (Context.LocationService);

			// The settings screen opens only when the GPS provider is off; otherwise the call does
			// nothing.
			if (!manager.IsProviderEnabled (LocationManager.GpsProvider)) {
				currentActivity.StartActivity (new Intent (Android.Provider.Settings.ActionLocationSourceSettings));
			}
		}

		public void SetBadge(Page page, int toolbarIndex, string value, Color backgroundColor, Color textColor)
		{
			Device.BeginInvokeOnMainThread(() => {
				var view = CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.toolbar);
				var toolbar = view as AndroidX.AppCompat.Widget.Toolbar;

				// A null or empty value leaves the badge unchanged. toolbarIndex must be below the
				// menu's item count, e.g. index 2 needs at least 3 items.
				if (toolbar != null && !string.IsNullOrEmpty(value) && toolbar.Menu.Size() > toolbarIndex) {
					var toolbarItem = toolbar.Menu.GetItem(toolbarIndex);
					BadgeDrawable.SetBadgeText(CrossCurrentActivity.Current.Activity, toolbarItem, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
				}
			});
		}
	}
}
