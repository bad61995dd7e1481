/*
 * Checks the restaurant list, the address search, the name and delivery filters, the refresh
 * button and opening a menu, all through the phone's screen text. Where a case needs different
 * data, the server's store is changed directly. InOrder is the shared check that a set of texts
 * appears on the screen in the given order.
 */
using System.Linq;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class RestaurantTests
    {
        static void InOrder(string screen, params string[] texts)
        {
            // IndexOf takes the first occurrence of each text. A missing text gives -1 and fails
            // the check, while two texts found at the same place still count as in order.
            var places = texts.Select(t => screen.IndexOf(t)).ToList();
            Assert.True(places.All(p => p >= 0) && places.SequenceEqual(places.OrderBy(p => p)), $"not in order {string.Join(", ", texts)}:\n{screen}");
        }

        [Fact]
        public void ListShowsRestaurantsNearTheDeviceOpenOnesFirstByDistance()
        {
            using var phone = new Phone();
            Assert.Contains("(crosshairs_gps.svg) Kraków, Rynek Główny", phone.Screen);
            // Open restaurants come first, sorted by distance, and the closed one comes last, even
            // though at 468 m it is nearer than Bistro Kazimierz at 1.31 km.
            InOrder(phone.Screen, "Trattoria Floriańska | ★★★★☆ 4.3 | Floriańska 20, Kraków 31-019 | 211 m | GRATIS* | Min. 40.00 PLN",
                "Bistro Kazimierz | ★★★★★ 4.7 | Józefa 14, Kraków 31-056 | 1.31 km | 6.00 PLN | Min. 30.00 PLN",
                "Pierogarnia Grodzka | ★★★★☆ 4.1 | Grodzka 30, Kraków 31-044 | Zamknięte | 468 m");

            // A restaurant with no delivery rating yet is listed too.
            phone.Store.Data.Restaurants.Single(r => r.Hostname == "kazimierz").Ratings.RDelivery = null;
            // The store is edited inside the running server, and Restart keeps that server, so the
            // relaunched app lists Kazimierz without a delivery rating.
            InOrder(phone.Restart(), "Trattoria Floriańska", "Bistro Kazimierz | Józefa 14", "Pierogarnia Grodzka");
        }

        [Fact]
        public void TypedAddressSuggestsPlacesAndChoosingOneSearchesThere()
        {
            using var phone = new Phone();
            Assert.Contains("== Szukaj według adresu ==", phone.Tap("Kraków, Rynek Główny"));
            // Lower case and no Polish letters still match the place Kraków, Dietla.
            phone.Type("(Miasto, adres)", "krakow dietla");
            Assert.Contains("- Kraków, Dietla", phone.Screen);
            phone.Tap("Kraków, Dietla");
            Assert.Contains("(crosshairs_gps.svg) Kraków, Dietla", phone.Screen);
            // From Dietla, Kazimierz is nearest at 351 m and moves to the top.
            InOrder(phone.Screen, "Bistro Kazimierz | ★★★★★ 4.7 | Józefa 14, Kraków 31-056 | 351 m", "Trattoria Floriańska", "Pierogarnia Grodzka");
        }

        [Fact]
        public void NameFilterKeepsMatchingRestaurantsCaseSensitively()
        {
            using var phone = new Phone();
            phone.Tap("(search.svg)");
            phone.Type("(Szukaj po nazwie restauracji...)", "Bistro");
            Assert.Contains("Bistro Kazimierz", phone.Screen);
            Assert.DoesNotContain("Trattoria Floriańska", phone.Screen);

            phone.Tap("(search.svg)");
            phone.Type("(Szukaj po nazwie restauracji...)", "bistro");
            Assert.DoesNotContain("Bistro Kazimierz", phone.Screen);

            phone.Tap("(search.svg)");
            // Each search opens the field through the search icon again. An empty name removes the
            // filter and brings back the full list in its usual order.
            phone.Type("(Szukaj po nazwie restauracji...)", "");
            InOrder(phone.Screen, "Trattoria Floriańska", "Bistro Kazimierz", "Pierogarnia Grodzka");
        }

        [Fact]
        public void DeliveryFilterSearchesAgainWithoutTheRestaurantThatDoesNotDeliver()
        {
            using var phone = new Phone();
            phone.Tap("DOSTAWA");
            Assert.DoesNotContain("Pierogarnia Grodzka", phone.Screen);
            InOrder(phone.Screen, "Trattoria Floriańska", "Bistro Kazimierz");
            // A second tap turns the filter off again.
            phone.Tap("DOSTAWA");
            Assert.Contains("Pierogarnia Grodzka", phone.Screen);
        }

        [Fact]
        public void RefreshSearchesAgainWhenNoRestaurantIsNearby()
        {
            using var phone = new Phone();
            phone.Tap("Kraków, Rynek Główny");
            phone.Type("(Miasto, adres)", "Warszawa Chmielna");
            phone.Tap("Warszawa, Chmielna");
            Assert.Contains("Brak elementów do wyświetlenia", phone.Screen);

            // A restaurant opens nearby; the refresh finds it.
            var address = phone.Store.Data.Restaurants.Single(r => r.Hostname == "kazimierz").Address;
            // The address fields are changed between Gate.Wait and Gate.Release, so the change
            // does not interleave with other code that takes the same gate.
            phone.Store.Gate.Wait();
            (address.City, address.Lat, address.Lng) = ("Warszawa", 52.2321, 21.0152);
            phone.Store.Gate.Release();
            // The refresh button repeats the search for the chosen Warszawa location, which now
            // includes the moved restaurant.
            phone.Tap("button: Odśwież");
            Assert.Contains("Bistro Kazimierz", phone.Screen);
            Assert.DoesNotContain("Brak elementów do wyświetlenia", phone.Screen);
        }

        [Fact]
        public void ChoosingARestaurantOpensItsMenuEvenWhenItIsClosed()
        {
            using var phone = new Phone();
            Assert.Contains("== Trattoria Floriańska ==", phone.Tap("Trattoria Floriańska"));
            // The first category is selected when the menu opens.
            Assert.Contains("- Przystawki (selected)", phone.Screen);

            phone.Do("menu");
            phone.Tap("Wybór restauracji");
            // The menu entry Wybór restauracji returns to the list, and the closed Pierogarnia
            // still opens its dishes.
            Assert.Contains("== Pierogarnia Grodzka ==", phone.Tap("Pierogarnia Grodzka"));
            Assert.Contains("- Pierogi z mięsem", phone.Screen);
        }
    }
}
