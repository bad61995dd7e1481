/*
 * Drives checkout through a simulated phone, from a dish in the cart through the delivery and
 * payment page to the summary. Each test checks both the screen text and the bill that reached the
 * server store. Each test opens its own Phone, either as a guest or signed in, and most reach the
 * delivery page through the shared CheckOut steps. Refused checkouts are checked by their alert
 * and by the store holding no bill, and accepted ones by the fields of the single bill's request.
 * Some tests change the store's data partway through to act as an edit made from another device.
 */
using System.Linq;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class CheckoutTests
    {
        // A bruschetta from the Trattoria in the cart, then the delivery and payment page.
        static void CheckOut(Phone phone)
        {
            // Each step names what the page opened by the previous tap shows, so the steps only
            // work in this order.
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Bruschetta");
            phone.Tap("Dodaj do zamówienia");
            // "(cart.svg)" names the cart icon rather than a text label.
            phone.Tap("(cart.svg)");
            phone.Tap("Dostawa i płatności");
        }

        [Fact]
        public void GuestOrdersForPickupAndPaysCash()
        {
            // Disposing the phone at the end of the test closes the app and its store along with
            // it.
            using var phone = new Phone();
            CheckOut(phone);
            phone.Tap("Odbiór osobisty");
            phone.Tap("Gotówka");
            // A guest picking up must give a phone number; the refusal test below shows the alert
            // when none is given.
            phone.Fill("Telefon", "600100200");
            // This first press only opens the summary with the sum; the order is placed by the
            // second press.
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("Suma 13.00 PLN", phone.Screen);
            // "[ ]" is the unchecked consent box on the summary; without it, the second press is
            // refused for lack of consent, as OrderTests shows.
            phone.Tap("[ ]");
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("alert: Informacja: Zamówienie zostało złożone", phone.Screen);
            // Single holds even after two presses, so the summary and the confirmation work on one
            // bill and do not create a second.
            var bill = Assert.Single(phone.Store.Bills).Request;
            // Pickup sends no address, so Address stays null.
            Assert.Equal((true, "cash", "600100200", null), (bill.PersonalPickup, bill.PaidType, bill.Phone, bill.Address));
            // One dish added once gives one order line with quantity 1.
            Assert.Equal((131L, 1), (Assert.Single(bill.Orders).Dish.Id.Value, bill.Orders[0].Quantity));
        }

        [Fact]
        public void TableDeliverySendsTheScannedTableNumber()
        {
            using var phone = new Phone();
            CheckOut(phone);
            phone.Tap("Do stolika");
            phone.Tap("Zeskanuj");
            // A scan takes JSON with a type and a number; a table code fills the table field that
            // the next assertion reads.
            phone.Do("scan {\"type\":\"table\",\"number\":\"2\"}");
            Assert.Contains("Nr stolika: 2", phone.Screen);
            // Card on delivery is sent as "card_delivery", next to "cash" and "card_p24" in the
            // other tests.
            phone.Tap("Karta przy odbiorze");
            phone.Tap("Realizuj zamówienie");
            // The summary opens without a phone number, unlike the guest pickup above, which asked
            // for one.
            Assert.Contains("== Podsumowanie ==", phone.Screen);
            Assert.Contains("(o) Do stolika", phone.Screen);
            var bill = Assert.Single(phone.Store.Bills).Request;
            Assert.Equal(("2", false, "card_delivery"), (bill.TableNumber, bill.PersonalPickup, bill.PaidType));
        }

        [Fact]
        public void RoomDeliveryPaidByCardSendsTheScannedRoomNumber()
        {
            // This test orders from the other restaurant, so it repeats CheckOut's steps with its
            // own dish.
            using var phone = new Phone();
            phone.Tap("Bistro Kazimierz");
            phone.Tap("Żurek");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("(cart.svg)");
            phone.Tap("Dostawa i płatności");
            phone.Tap("Do pokoju");
            phone.Tap("Zeskanuj");
            phone.Do("scan {\"type\":\"room\",\"number\":\"12\"}");
            phone.Tap("Przelewy24");
            // Online payment needs an e-mail; a malformed one is refused further down.
            phone.Fill("E-mail", "gosc@example.com");
            // Tap returns the screen after the tap, so the assertion reads the page the tap
            // opened.
            Assert.Contains("== Podsumowanie ==", phone.Tap("Realizuj zamówienie"));
            var bill = Assert.Single(phone.Store.Bills).Request;
            // A room code travels in RoomDelivery, where a table code travels in TableNumber.
            Assert.Equal(("12", "card_p24"), (bill.RoomDelivery, bill.PaidType));
        }

        [Fact]
        public void CheckoutRefusesMissingChoicesBadCodesAndAddressDeliveryForGuests()
        {
            using var phone = new Phone();
            CheckOut(phone);
            // Guests see address delivery disabled, together with a hint to sign in.
            Assert.Contains("( ) Dostawa pod adres (disabled)", phone.Screen);
            Assert.Contains("Zaloguj się aby skorzystać z opcji dostawy", phone.Screen);
            phone.Tap("Realizuj zamówienie");
            // Each refusal raises an alert, and "ok" closes it before the next step.
            Assert.Contains("alert: Uwaga!: Proszę wybrać sposób dostawy", phone.Screen);
            phone.Do("ok");
            phone.Tap("Do stolika");
            phone.Tap("Realizuj zamówienie");
            // Choosing table delivery without scanning gives a "Uwaga!" warning, while an
            // unreadable scan gives a "Błąd!" error below.
            Assert.Contains("alert: Uwaga!: Nieprawidłowy QR kod", phone.Screen);
            phone.Do("ok");
            phone.Tap("Zeskanuj");
            // Text that is not a JSON code is refused when it is scanned, not later at the order.
            phone.Do("scan stolik 2");
            Assert.Contains("alert: Błąd!: Nieprawidłowy QR kod", phone.Screen);
            phone.Do("ok");
            phone.Tap("Zeskanuj");
            phone.Do("scan {\"type\":\"table\",\"number\":\"2\"}");
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("alert: Uwaga!: Proszę wybrać sposób płatności", phone.Screen);
            phone.Do("ok");
            phone.Tap("Przelewy24");
            // An address without a dot in its domain is refused with a message on the page rather
            // than an alert.
            phone.Fill("E-mail", "gosc@example");
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("Nieprawidłowy adres e-mail!", phone.Screen);
            Assert.DoesNotContain("alert:", phone.Screen);
            // Pickup with cash brings in the guest's phone-number requirement, which is still
            // unmet.
            phone.Tap("Odbiór osobisty");
            phone.Tap("Gotówka");
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("alert: Uwaga!: Potrzebujemy Twojego numeru telefonu w celu realizacji zamówienia.", phone.Screen);
            // None of the refused attempts left a bill in the store.
            Assert.Empty(phone.Store.Bills);
        }

        [Fact]
        public void AddressDeliveryNeedsDeliverableDishesAndACompleteAddress()
        {
            using var phone = new Phone("jan", "haslo123");
            // An address saved elsewhere without its building number.
            phone.Store.Data.Users[0].Addresses[0].BuildingNumber = "";
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Napoje");
            // The lemonade is not delivered, so having it in the cart must turn address delivery
            // off.
            phone.Tap("Lemoniada");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("(cart.svg)");
            phone.Tap("Dostawa i płatności");
            // The notice follows the disabled option directly, and the exact layout is checked.
            Assert.Contains("( ) Do stolika\n( ) Dostawa pod adres (disabled)\nW koszyku znajduje się danie, które nie może być dostarczone na dowóz!", phone.Screen);
            // Two steps back return to the category list of the same menu.
            phone.Do("back");
            phone.Do("back");
            phone.Tap("Przystawki");
            phone.Tap("Bruschetta");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("(cart.svg)");
            // One trash tap is enough to bring address delivery back, as the next assertion shows,
            // so it removed the undeliverable dish.
            phone.Tap("(trash.svg)");
            phone.Tap("Dostawa i płatności");
            Assert.DoesNotContain("(disabled)", phone.Screen);
            phone.Tap("Dostawa pod adres");
            phone.Tap("Gotówka");
            phone.Tap("Realizuj zamówienie");
            // Address delivery with no address chosen is refused before the address itself is
            // checked.
            Assert.Contains("alert: Uwaga!: Proszę podać adres dostawy", phone.Screen);
            phone.Do("ok");
            phone.Pick("choice: Wybierz adres", "Jan Kowalski");
            phone.Tap("Realizuj zamówienie");
            // The saved address lacks a building number, so choosing it is refused as invalid.
            Assert.Contains("alert: Uwaga!: Nieprawidłowy adres dostawy", phone.Screen);
            Assert.Empty(phone.Store.Bills);
        }

        [Fact]
        public void AddressChangedElsewhereIsOfferedWhenThePageComesBack()
        {
            using var phone = new Phone("jan", "haslo123");
            // A saved address without a surname, whose phone changes while the scanner is open.
            var address = phone.Store.Data.Users[0].Addresses[0];
            // A null surname still has to give a usable label in the address list.
            address.Surname = null;
            CheckOut(phone);
            phone.Tap("Do stolika");
            phone.Tap("Zeskanuj");
            // The change is made while the scanner is open, so only a reload on return can show
            // it.
            address.Phone = "+48600999888";
            phone.Do("scan {\"type\":\"table\",\"number\":\"2\"}");
            // The scan itself succeeds; the address change causes no alert.
            Assert.DoesNotContain("alert:", phone.Screen);
            phone.Tap("Dostawa pod adres");
            phone.Tap("Gotówka");
            // The label keeps the separator where the missing surname would stand.
            phone.Pick("choice: Wybierz adres", "Jan , Rynek Główny 1, 31-042 Kraków");
            // The phone field shows the number set during the scan, so the page read the address
            // again when it came back.
            Assert.Contains("input: +48600999888", phone.Screen);
        }

        [Fact]
        public void AddressAddedDuringCheckoutIsOfferedAndSentWithTheBill()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Makarony");
            phone.Tap("Spaghetti carbonara");
            // A size option and an addition are both chosen, to check how they travel into the
            // bill.
            phone.Tap("Duża");
            phone.Tap("Parmezan");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("(cart.svg)");
            phone.Tap("Dostawa i płatności");
            phone.Tap("Dostawa pod adres");
            phone.Tap("DODAJ ADRES");
            phone.Fill("Imię", "Anna");
            phone.Fill("Nazwisko", "Nowak");
            phone.Fill("Miasto", "Kraków");
            phone.Fill("Kod pocztowy", "31-019");
            phone.Fill("Ulica", "Floriańska");
            phone.Fill("Nr domu", "5");
            phone.Fill("Telefon", "600111222");
            // Saving adds the address to the account and to the list on the same page.
            phone.Tap("Zapisz");
            Assert.Contains("alert: Sukces: Adres został dodany", phone.Screen);
            phone.Do("ok");
            // Address labels read name and surname, then street and number, then post code and
            // city.
            phone.Pick("choice: Wybierz adres", "Anna Nowak, Floriańska 5, 31-019 Kraków");
            phone.Tap("Gotówka");
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("== Podsumowanie ==", phone.Screen);
            var bill = Assert.Single(phone.Store.Bills).Request;
            Assert.Equal(("Anna", "Floriańska", "5", "31-019"), (bill.Address.Name, bill.Address.Street, bill.Address.BuildingNumber, bill.Address.PostCode));
            // The chosen address brings its phone instead of the account's.
            Assert.Equal(("600111222", "600111222", "cash"), (bill.Address.PhoneNumber, bill.Phone, bill.PaidType));
            Assert.Equal(new long?[] { 122, 123 }, bill.Orders.Single().Additions.Select(a => a.Id));
            // The new address is kept on the account, next to the one it already had.
            Assert.Equal(2, phone.Store.Data.Users[0].Addresses.Count);
        }
    }
}
