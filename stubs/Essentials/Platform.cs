// Stand-in for Xamarin.Essentials' platform code: the Android start-up hook.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The stand-in's features read the phone's state directly, so there is nothing to keep.</summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
