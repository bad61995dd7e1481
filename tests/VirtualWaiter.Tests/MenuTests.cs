/*
 * Checks the menu screens through a simulated phone: categories and their dishes, what signed-in
 * users and delivery mode see, dish search, the restaurant's info page, the waiter call by table
 * code, and the promotions list. Tests read phone.Screen as text, where a dish row lists name,
 * description and prices separated by " | ". Some tests also check what the store recorded, or
 * change the store's data and then navigate again so that the app reloads it.
 */
using System.Linq;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuShowsDishesByCategoryWithSubcategoriesInTheirParent()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            // A promoted dish shows its old price and then its new one; an ordinary dish, like the
            // carbonara below, shows one price.
            Assert.Contains("- Bruschetta | Grzanki z pomidorami i bazylią | 14.00 | 12.00 PLN", phone.Screen);
            Assert.Contains("- Promocje", phone.Screen);
            Assert.Contains("- O restauracji", phone.Screen);
            Assert.Contains("- Wezwij kelnera", phone.Screen);
            // Guests are not offered table reservation.
            Assert.DoesNotContain("Zarezerwuj stolik", phone.Screen);

            // A parent category lists the dishes of its subcategories too, and hides the dishes of
            // other categories.
            phone.Tap("Dania główne");
            Assert.Contains("- Spaghetti carbonara | Guanciale, żółtko, pecorino | 32.00 PLN", phone.Screen);
            Assert.Contains("- Lasagne", phone.Screen);
            Assert.DoesNotContain("Bruschetta", phone.Screen);
            // Opening a subcategory narrows the list to its own dishes.
            phone.Tap("Makarony");
            Assert.Contains("- Spaghetti carbonara", phone.Screen);
            Assert.DoesNotContain("Lasagne", phone.Screen);
        }

        [Fact]
        public void MenuOffersReservationToUsersAndForDeliveryOnlyWhatIsDelivered()
        {
            using var phone = new Phone("jan", "haslo123");
            // In delivery mode, only what can be delivered is listed.
            phone.Tap("DOSTAWA");
            phone.Tap("Trattoria Floriańska");
            // Signed-in users are offered table reservation.
            Assert.Contains("- Zarezerwuj stolik", phone.Screen);
            Assert.Contains("- Makarony", phone.Screen);
            // Napoje holds only the lemonade, which is not delivered.
            Assert.DoesNotContain("Napoje", phone.Screen);

            // A restaurant that delivers none of its dishes opens with no categories.
            phone.Store.Data.Restaurants.Single(r => r.Hostname == "kazimierz").Dishes.ForEach(d => d.Delivery = false);
            // Going through the side menu and the restaurant choice reloads the restaurant with
            // the changed data.
            phone.Do("menu");
            phone.Tap("Wybór restauracji");
            Assert.Contains("== Bistro Kazimierz ==", phone.Tap("Bistro Kazimierz"));
            Assert.Contains("- O restauracji", phone.Screen);
            // A restaurant with no categories left still opens its page with the info row.
            Assert.DoesNotContain("crashed", phone.Screen);
            Assert.DoesNotContain("Bruschetta", phone.Screen);
        }

        [Fact]
        public void DishSearchFiltersAllCategoriesCaseSensitively()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            // The search field is addressed by its placeholder.
            phone.Type("(Szukaj dania...)", "Las");
            Assert.Contains("- Lasagne", phone.Screen);
            // While a query is active, the matching dishes are listed without category headings.
            Assert.DoesNotContain("Przystawki", phone.Screen);
            Assert.DoesNotContain("Bruschetta", phone.Screen);

            // Matching is case-sensitive, so the lowercase query finds nothing.
            Assert.DoesNotContain("Lasagne", phone.Type("(Szukaj dania...)", "las"));
            // An empty query brings back the full categorised menu.
            phone.Type("(Szukaj dania...)", "");
            Assert.Contains("- Przystawki", phone.Screen);
            Assert.Contains("- Bruschetta", phone.Screen);
        }

        [Fact]
        public void RestaurantInfoShowsHoursCostAndContactsAndOpensPhoneMailAndMap()
        {
            using var phone = new Phone();
            phone.Tap("Bistro Kazimierz");
            phone.Tap("O restauracji");
            Assert.Contains("Pon.–sob. 12:00–16:00 i 18:00–23:00, niedz. 12:00–20:00", phone.Screen);
            Assert.Contains("6 zł, zamówienie od 30 zł", phone.Screen);
            // The map on the page shows its coordinates with four decimals, while tapping the
            // address passes them without trailing zeros.
            Assert.Contains("map: Bistro Kazimierz (50.0510, 19.9450)", phone.Screen);

            // Both phone numbers of the contact text get their own row.
            Assert.Contains("open: tel:600700800", phone.Tap("600 700 800"));
            Assert.Contains("open: tel:+48124567890", phone.Tap("+48 124 567 890"));
            Assert.Contains("open: mailto:bistro@kazimierz-bistro.pl", phone.Tap("bistro@kazimierz-bistro.pl"));
            Assert.Contains("map: Bistro Kazimierz 50.051,19.945", phone.Tap("ul. Józefa 14"));
        }

        [Fact]
        public void ScanningATableCodeCallsTheWaiter()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Wezwij kelnera");
            // The "button:" prefix picks the scan button rather than any other row with the same
            // text.
            phone.Tap("button: Zeskanuj");
            // Do returns the screen after the scan; a call confirms with a popup and stays on the
            // waiter page.
            Assert.Contains("popup: Wezwano kelnera!", phone.Do("scan {\"type\":\"table\",\"number\":\"2\"}"));
            Assert.Contains("== Wezwij kelnera ==", phone.Screen);
            var call = Assert.Single(phone.Store.Notifications);
            // The call is recorded for the restaurant's hostname, as a table target with the
            // scanned number as text and the type "waiter".
            Assert.Equal(("florianska", "table", "2", "waiter"), (call.Hostname, call.Target, call.Number, call.Type));
        }

        [Fact]
        public void WaiterCallAnswersOtherTextRoomAndUnknownTable()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Wezwij kelnera");
            phone.Tap("button: Zeskanuj");
            // Text that is not a table or room code only closes the scanner.
            Assert.Contains("== Wezwij kelnera ==", phone.Do("scan hello"));
            Assert.DoesNotContain("alert:", phone.Screen);

            phone.Tap("button: Zeskanuj");
            // Room codes are refused for waiter calls with a warning.
            Assert.Contains("alert: Uwaga!: Nie można wzywać kelnera do pokoju", phone.Do("scan {\"type\":\"room\",\"number\":\"12\"}"));
            phone.Do("ok");
            phone.Tap("button: Zeskanuj");
            // A table number the store does not accept ends in the error alert.
            Assert.Contains("alert: Błąd!: Nie udało się wezwać kelnera", phone.Do("scan {\"type\":\"table\",\"number\":\"9\"}"));
            // None of the failed calls left a notification in the store.
            Assert.Empty(phone.Store.Notifications);
        }

        [Fact]
        public void PromotionsListPromotedDishesAndBundlesWithTheirOldPrice()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Promocje");
            Assert.Contains("- Bruschetta | Grzanki z pomidorami i bazylią | 14.00 | 12.00 PLN", phone.Screen);
            // Bundles are listed next to promoted dishes, in the same row format with old and new
            // prices.
            Assert.Contains("- Zestaw | Bruschetta + Lasagne | 50.00 | 40.00 PLN", phone.Screen);
            phone.Tap("Zestaw");
            // Opening a bundle shows the add-product page with its description, time, price and
            // additions.
            Assert.Contains("== Dodaj produkt ==", phone.Screen);
            Assert.Contains("Bruschetta + Lasagne\n", phone.Screen);
            Assert.Contains("25 min", phone.Screen);
            Assert.Contains("40.00 PLN", phone.Screen);
            Assert.Contains("Parmezan + 3.00 PLN", phone.Screen);

            // An amount discount: Kazimierz takes 5.00 off its bundle.
            phone.Do("back");
            // Two steps back, then the side menu, to reach the restaurant choice.
            phone.Do("back");
            phone.Do("menu");
            phone.Tap("Wybór restauracji");
            phone.Tap("Bistro Kazimierz");
            phone.Tap("Promocje");
            // The amount discount gives 40.00 − 5.00 = 35.00.
            Assert.Contains("- Zestaw | Żurek + Pierogi ruskie | 40.00 | 35.00 PLN", phone.Screen);
        }
    }
}
