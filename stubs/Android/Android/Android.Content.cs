// Stand-in for Mono.Android's Android.Content: the context (the app's package, system services, starting other screens) and intents.
using Android.Content.PM;
using Android.Locations;
using StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";

        public string PackageName => AppManifest.Root.Attribute("package")?.Value;

        public PackageManager PackageManager { get; } = new PackageManager();

        public ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        public Java.Lang.Object GetSystemService(string name) => name == LocationService ? new LocationManager() : null;

        /// <summary>A screen outside the app opens: the phone shows which.</summary>
        public void StartActivity(Intent intent) =>
            PhoneState.Show(intent.Action == Android.Provider.Settings.ActionLocationSourceSettings ? "Location settings" : intent.Action);
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(string action) => Action = action;

        public string Action { get; }
    }
}
