// Stand-in for Mono.Android's Android.Locations: the location service, on while the phone's GPS is.
using StandIn;

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public bool IsProviderEnabled(string provider) => provider == GpsProvider && PhoneState.Gps != null;
    }
}
