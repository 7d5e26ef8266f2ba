// Stand-in for Xamarin.Essentials' platform code: Geolocation reads the phone's GPS.
using System;
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>The GPS position; null while GPS is off.</summary>
        public static Task<Location> GetLastKnownLocationAsync() =>
            Task.FromResult(PhoneState.Gps is { } gps ? new Location(gps.Latitude, gps.Longitude) : null);

        /// <summary>
        /// Ignores the request's accuracy and timeout and checks no location permission, unlike
        /// Xamarin.Essentials, which uses both and throws PermissionException when location is not
        /// granted.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) =>
            PhoneState.Gps is { } gps ? Task.FromResult(new Location(gps.Latitude, gps.Longitude))
                : Task.FromException<Location>(new FeatureNotEnabledException("Location services are not enabled on device."));
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }
}
