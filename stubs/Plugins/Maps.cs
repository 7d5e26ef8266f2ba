// Stand-in for Xamarin.Forms.Maps: a map view with pins and a visible region computed from centre and radius.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// VisibleRegion takes the span at once, while in Xamarin.Forms.Maps the platform renderer
        /// sets it later, after the map has moved.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) =>
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = Math.Min(Math.Max(longitude, -180), 180);
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public sealed class MapSpan
    {
        const double EarthRadiusKm = 6371.0;

        MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(latitudeDegrees, 90);
            LongitudeDegrees = Math.Min(longitudeDegrees, 180);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        // The span covers the diameter: the radius's arc in degrees along a meridian, and along the
        // parallel at the centre's latitude, whose circle shrinks by cos(latitude).
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Kilometers / EarthRadiusKm * 180 / Math.PI;
            var parallel = Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center, latitudeDegrees, parallel > 1e-9 ? latitudeDegrees / parallel : 180);
        }
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        Distance(double meters) { Meters = meters; }

        public double Meters { get; }
        public double Miles => Meters / MetersPerMile;
        public double Kilometers => Meters / 1000;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }
}
