// Stand-in for the Xamarin.Forms.GoogleMaps package: the pin, polyline, position, region,
// distance and icon types the map holds.
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Forms.GoogleMaps
{
    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public bool IsDraggable { get; set; }
        public bool Flat { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public Point Anchor { get; set; }
        public float Rotation { get; set; }
    }

    public class Polyline
    {
        public float StrokeWidth { get; set; }
        public Color StrokeColor { get; set; }
        public IList<Position> Positions { get; } = new List<Position>();
    }

    public struct Position
    {
        /// <summary>
        /// Latitude and longitude are kept as given, while the library's Position clamps latitude
        /// to -90..90 and wraps longitude into -180..180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
        public double Miles => Meters / MetersPerMile;

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * MetersPerMile);
        }
    }

    public class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        /// <summary>
        /// The radius is kept exactly as passed, while the library's FromCenterAndRadius turns it
        /// into latitude and longitude degree spans.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }

    public class BitmapDescriptor
    {
        internal BitmapDescriptor(byte[] bytes)
        {
            Bytes = bytes;
        }

        internal byte[] Bytes { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromStream(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return new BitmapDescriptor(memory.ToArray());
            }
        }
    }
}
