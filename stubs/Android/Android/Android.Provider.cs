// Stand-in for Mono.Android's Android.Provider: the settings screens an intent can open.
namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}
