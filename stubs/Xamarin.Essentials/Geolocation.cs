// Stand-in for the Xamarin.Essentials package: the device's position, taken from the VIRTUALWAITER_DEVICE_LOCATION setting ("lat,lng").
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        // Central Kraków when the setting is absent.
        const string DefaultLocation = "50.0614,19.9366";

        public static Task<Location> GetLocationAsync()
        {
            var parts = (Environment.GetEnvironmentVariable("VIRTUALWAITER_DEVICE_LOCATION") ?? DefaultLocation).Split(',');
            return Task.FromResult(new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }

        public static Task<Location> GetLastKnownLocationAsync()
        {
            return GetLocationAsync();
        }
    }
}
