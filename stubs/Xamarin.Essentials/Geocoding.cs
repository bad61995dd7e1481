// Stand-in for the Xamarin.Essentials package: a geocoder over the places listed in places.csv beside this assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geocoding
    {
        // Number of nearest places given for a position.
        const int PlacemarkCount = 3;

        static readonly Lazy<List<Place>> places = new Lazy<List<Place>>(ReadPlaces);

        /// <summary>
        /// Locations of the places whose every query word begins one of the words of their city,
        /// street, number or postal code, ignoring case and Polish letters.
        /// </summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            var words = Words(address);
            var found = places.Value.Where(p => words.All(w => p.Words.Any(x => x.StartsWith(w, StringComparison.Ordinal))));
            return Task.FromResult(found.Select(p => p.Placemark.Location).ToList().AsEnumerable());
        }

        /// <summary>
        /// The places nearest to the location, nearest first.
        /// </summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            var nearest = places.Value.OrderBy(p => Distance(location, p.Placemark.Location)).Take(PlacemarkCount);
            return Task.FromResult(nearest.Select(p => p.Placemark).ToList().AsEnumerable());
        }

        static List<Place> ReadPlaces()
        {
            var file = Path.Combine(Path.GetDirectoryName(typeof(Geocoding).Assembly.Location), "places.csv");
            // The first line names the columns: city;street;number;postalCode;latitude;longitude.
            return File.ReadAllLines(file, Encoding.UTF8).Skip(1).Where(x => x.Length > 0).Select(line =>
            {
                var f = line.Split(';');
                return new Place
                {
                    Placemark = new Placemark
                    {
                        Locality = f[0],
                        Thoroughfare = f[1],
                        PostalCode = f[3],
                        Location = new Location(double.Parse(f[4], CultureInfo.InvariantCulture), double.Parse(f[5], CultureInfo.InvariantCulture))
                    },
                    Words = Words(string.Join(" ", f[0], f[1], f[2], f[3]))
                };
            }).ToList();
        }

        // Lower-case words without the Polish diacritics, so "krakow" finds "Kraków".
        static string[] Words(string text)
        {
            var plain = new StringBuilder();
            foreach (char c in (text ?? "").ToLowerInvariant().Replace('ł', 'l').Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    plain.Append(c);
            }
            return plain.ToString().Split(new[] { ' ', ',', '.' }, StringSplitOptions.RemoveEmptyEntries);
        }

        // Great-circle distance in kilometres.
        static double Distance(Location a, Location b)
        {
            double rad = Math.PI / 180;
            double dLat = (b.Latitude - a.Latitude) * rad;
            double dLng = (b.Longitude - a.Longitude) * rad;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a.Latitude * rad) * Math.Cos(b.Latitude * rad) * Math.Pow(Math.Sin(dLng / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(h));
        }

        class Place
        {
            public Placemark Placemark;
            public string[] Words;
        }
    }
}
