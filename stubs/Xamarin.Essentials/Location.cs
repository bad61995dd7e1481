// Stand-in for the Xamarin.Essentials package: a position on Earth and the address found at one.
namespace Xamarin.Essentials
{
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

    public class Placemark
    {
        public Location Location { get; set; }
        public string Locality { get; set; }
        public string Thoroughfare { get; set; }
        public string PostalCode { get; set; }
    }
}
