/*
 * Walks the dish detail page and the cart as a guest, checking the rendered lines and totals.
 * Choosing options, changing counts and adding the same dish several times show how the cart
 * prices, merges and separates items. The carts are kept per restaurant. One test adds data to the
 * server store before the app reads it, to build a dish with two option groups.
 */
using System.Collections.Generic;
using Server;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class CartTests
    {
        [Fact]
        public void DishDetailShowsTheDishAndPreviewsItsPhoto()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Bruschetta");
            Assert.Contains("== Dodaj produkt ==", phone.Screen);
            // The detail page lists name, description, diet tag, preparation time and price on
            // consecutive lines.
            Assert.Contains("Bruschetta\nGrzanki z pomidorami i bazylią\nwegetariańskie\n10 min\n12.00 PLN", phone.Screen);
            phone.Tap("(no_image.png)");
            // The photo preview opens as a popup with an empty title.
            Assert.Contains("popup: \n==  ==", phone.Screen);
            phone.Do("back");
            phone.Tap("button: X");
            phone.Tap("Napoje");
            phone.Tap("Lemoniada");
            Assert.Contains("Lemoniada\nDomowa, z miętą\nBrak opcji dostawy\n5 min\n12.00 PLN", phone.Screen);
        }

        [Fact]
        public void AddingADishWithOptionsPutsItInTheCartAtItsPriceWithOptions()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Makarony");
            phone.Tap("Spaghetti carbonara");
            phone.Tap("Duża");
            phone.Tap("Parmezan");
            phone.Tap("(plus.svg)");
            phone.Tap("Dodaj do zamówienia");
            Assert.Contains("popup: Dodano do koszyka!", phone.Screen);
            Assert.Contains("(cart.svg) 1", phone.Screen);
            phone.Tap("(cart.svg)");
            // One plus tap raises the count from 1 to 2. At 41.00 each, the total is 2 × 41.00 =
            // 82.00.
            Assert.Contains("- Spaghetti carbonara | duża, parmezan | 41.00 PLN | 2", phone.Screen);
            Assert.Contains("Suma 82.00 PLN", phone.Screen);
        }

        [Fact]
        public void EditingTheCartChangesCountsAndTotalAndEmptiesIt()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Bruschetta");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("Dania główne");
            phone.Tap("Lasagne");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("(cart.svg)");
            // Bruschetta at 12.00 plus lasagne gives 48.00, so the lasagne costs 36.00.
            Assert.Contains("Suma 48.00 PLN", phone.Screen);
            phone.Tap("(plus.svg)");
            Assert.Contains("- Bruschetta | 12.00 PLN | 2", phone.Screen);
            // The first plus icon belongs to the bruschetta row: 2 × 12.00 + 36.00 = 60.00.
            Assert.Contains("Suma 60.00 PLN", phone.Screen);
            phone.Tap("(trash.svg)");
            Assert.DoesNotContain("Bruschetta", phone.Screen);
            Assert.Contains("Suma 36.00 PLN", phone.Screen);
            phone.Tap("(minus.svg)");
            // Minus on the last remaining item at count 1 removes it and leaves the empty-cart
            // text.
            Assert.Contains("Brak produktów w koszyku", phone.Screen);
            phone.Do("back");
            // With the cart empty, no number is shown next to the cart icon.
            Assert.DoesNotMatch(@"\(cart\.svg\) \d", phone.Screen);
        }

        [Fact]
        public void TheSameDishWithTheSameOptionsMergesAndOtherOptionsOrRestaurantsKeepApart()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Makarony");
            phone.Tap("Spaghetti carbonara");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("Spaghetti carbonara");
            phone.Tap("(plus.svg)");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("Spaghetti carbonara");
            phone.Tap("Duża");
            phone.Tap("Oliwki");
            phone.Tap("Parmezan");
            phone.Tap("Dodaj do zamówienia");
            // The badge counts cart lines, not items: 1 + 2 servings of the default size merge
            // into one line of 3, and the other options make a second line.
            Assert.Contains("(cart.svg) 2", phone.Screen);
            phone.Tap("(cart.svg)");
            Assert.Contains("- Spaghetti carbonara | mała | 32.00 PLN | 3", phone.Screen);
            Assert.Contains("- Spaghetti carbonara | duża, parmezan, oliwki | 43.00 PLN | 1", phone.Screen);
            // Three at 32.00 plus one at 43.00: 96.00 + 43.00 = 139.00.
            Assert.Contains("Suma 139.00 PLN", phone.Screen);
            phone.Do("back");
            phone.Do("back");
            phone.Tap("Bistro Kazimierz");
            phone.Tap("(cart.svg)");
            // The cart of the first restaurant does not carry over: the second restaurant's cart
            // starts empty.
            Assert.Contains("Brak produktów w koszyku", phone.Screen);
        }

        [Fact]
        public void EachConfigurationOfADishNeedsAChoice()
        {
            using var phone = new Phone();
            // A second configuration named like the first shares its radio group, so picking in
            // one leaves the other without a choice.
            var restaurant = phone.Store.Data.Restaurants[0];
            // Adds a second option group to the first restaurant's data before the app loads it.
            // The group holds two choices and has the same name as the existing size group.
            restaurant.AdditionGroups.Add(new AdditionGroup { Id = 115, Name = "Rozmiar", Type = 0, Additions = new List<Addition> { new Addition { Id = 125, Name = "Talerz" }, new Addition { Id = 126, Name = "Miska" } } });
            // The new group is attached to the restaurant's second dish, which the test then
            // opens.
            restaurant.Dishes[1].AdditionGroupIds.Add(115);
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Makarony");
            phone.Tap("Spaghetti carbonara");
            phone.Tap("Miska");
            phone.Tap("Dodaj do zamówienia");
            // Picking Miska takes the shared radio group's choice, so one configuration is left
            // without a choice and the dish is refused.
            Assert.Contains("alert: Uwaga!: Proszę wybrać konfigurację dania", phone.Screen);
            phone.Do("ok");
            phone.Do("back");
            // The refused dish is not added: no count appears next to the cart icon.
            Assert.DoesNotMatch(@"\(cart\.svg\) \d", phone.Screen);
        }
    }
}
