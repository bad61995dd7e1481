using Xamarin.Forms.Maps;

namespace VirtualWaiter.Models
{
    /// <summary>
    /// The restaurant's map pin: its position, address line and label.
    /// </summary>
    public class MapModel
    {
        public Position position { get; set; }
        public string address { get; set; }
        public string label { get; set; }
    }
}
