// Stand-in for the Xamarin.Forms.Maps package: a map view showing a region and its pins.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public MapSpan VisibleRegion { get; }
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Position Position { get; set; }
    }

    public enum PinType
    {
        Generic,
        Place
    }
}
