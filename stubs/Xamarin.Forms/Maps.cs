// Stand-in for Xamarin.Forms.Maps (not served here): a map holds its pins and region; nothing is drawn.
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public readonly record struct Position(double Latitude, double Longitude);

    public readonly record struct Distance(double Meters)
    {
        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan { Center = center, Radius = radius };
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public class Map : View
    {
        public bool IsShowingUser { get; set; }
        public IList<Pin> Pins { get; } = new List<Pin>();
        public MapSpan VisibleRegion { get; private set; }
        /// <summary>
        /// VisibleRegion takes the requested span at once; in Xamarin.Forms.Maps the renderer sets
        /// it after the map moves.
        /// </summary>
        public void MoveToRegion(MapSpan region) => VisibleRegion = region;
    }
}
