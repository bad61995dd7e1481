/*
 * Follows orders past the summary. The tests cover confirming with the terms consent and with
 * loyalty points, paying online through a callback the test completes itself, and reading the
 * account's orders list and order detail. Order and Confirm hold the shared steps from a menu to
 * the summary and from the summary to a placed order, and OpenOrders reaches the list through the
 * side menu. PayNext runs on its own thread because the payment only exists once Confirm starts
 * it, so a test starts that thread, confirms, and then joins it. Assertions read both the screen
 * and the store's bills, payments and account points.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class OrderTests
    {
        // From a restaurant's menu: one dish, picked up, paid as given, up to the summary.
        static void Order(Phone phone, string dish, string payment, string email = null)
        {
            // The caller must already be on a restaurant's menu showing this dish.
            phone.Tap(dish);
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("(cart.svg)");
            phone.Tap("Dostawa i płatności");
            phone.Tap("Odbiór osobisty");
            phone.Tap(payment);
            // Only online payments ask for an e-mail, so a null e-mail skips the field.
            if (email != null)
                phone.Fill("E-mail", email);
            // This press ends on the summary; the order is placed only by Confirm.
            phone.Tap("Realizuj zamówienie");
        }

        static void Confirm(Phone phone)
        {
            // Ticks the terms consent; without it, placing the order is refused.
            phone.Tap("Oświadczam");
            phone.Tap("Realizuj zamówienie");
        }

        static void OpenOrders(Phone phone)
        {
            phone.Do("menu");
            phone.Tap("Zamówienia");
        }

        // Marks the next payment the app starts paid, as the provider would; the app's browser
        // reaches the provider only once the app is idle, well after the payment is made.
        static Thread PayNext(Server.Store store)
        {
            // The count is taken before Confirm, so the payment at that index is the one the next
            // confirmation starts.
            var count = store.Payments.Count;
            var thread = new Thread(() =>
            {
                // Polls once a millisecond, up to 60000 times, until a new payment appears; if
                // none appears, token stays null, nothing is marked, and the test's own assertion
                // fails instead of hanging.
                for (var i = 0; i < 60000 && store.Payments.Count <= count; i++)
                    Thread.Sleep(1);
                // The payments list is read under Gate, since the server side may be adding to it
                // at the same time.
                store.Gate.Wait();
                var token = store.Payments.ElementAtOrDefault(count)?.Token;
                store.Gate.Release();
                if (token != null)
                    store.MarkPaid(token);
            });
            // The thread must be running before Confirm, which blocks while the app waits for the
            // provider.
            thread.Start();
            return thread;
        }

        [Fact]
        public void ConfirmingNeedsTheTermsAndTakesThePointsChosen()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Tap("Trattoria Floriańska");
            Order(phone, "Bruschetta", "Gotówka");
            Assert.Contains("Suma 13.00 PLN", phone.Screen);
            // Using the points takes 3.00 off: 13.00 becomes 10.00.
            phone.Tap("Wykorzystaj punkty");
            Assert.Contains("Rabat -3.00 PLN\nSuma 10.00 PLN", phone.Screen);
            // Without the consent ticked, the order is refused.
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("alert: Uwaga!: Musisz wyrazić zgodę, aby złożyć zamówienie!", phone.Screen);
            phone.Do("ok");
            // The bill exists from the summary on, but stays unconfirmed until the consent is
            // given.
            Assert.False(phone.Store.Bills[0].Confirmed);
            Confirm(phone);
            Assert.Contains("alert: Informacja: Zamówienie zostało złożone", phone.Screen);
            phone.Do("ok");
            Assert.Contains("== Trattoria Floriańska ==", phone.Screen);
            // No digit after the cart icon means the cart was emptied once the order was placed.
            Assert.DoesNotMatch(@"\(cart\.svg\) \d", phone.Screen);
            var bill = Assert.Single(phone.Store.Bills);
            // All 300 points went into the bill, leaving 10.00 due and none on the account.
            Assert.Equal((true, 300, 10.00m, 0), (bill.Confirmed, bill.Points, bill.Due, phone.Store.Data.Users[0].Points));
        }

        [Fact]
        public void OnlinePaymentEndsAtTheCallbackAndShowsWhetherItWasPaid()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            Order(phone, "Bruschetta", "Przelewy24", "gosc@example.com");
            Confirm(phone);
            // Nothing marks this payment, so the callback reports it as not paid and the app shows
            // the failure alert.
            var payment = Assert.Single(phone.Store.Payments);
            Assert.Contains($"web: http://florianska.dine-app.example/payments/callback?token={payment.Token}", phone.Screen);
            Assert.Contains("alert: Błąd!: Inicjowanie płatności nie powiodło się", phone.Screen);
            Assert.Equal(("p24", "gosc@example.com", false), (payment.Provider, payment.Email, payment.Paid));
            phone.Do("ok");
            Order(phone, "Bruschetta", "Tpay", "gosc@example.com");
            // PayNext starts before Confirm, so the payment of this order is the one that gets
            // marked.
            var paying = PayNext(phone.Store);
            Confirm(phone);
            // Joining makes sure the mark happened before the success alert is read.
            paying.Join();
            Assert.Contains("alert: Sukces: Płatność przyjęta, dziękujemy!", phone.Screen);
            // Index 1 is the second order's payment and bill, and only that one was paid.
            Assert.Equal(("tpay", true), (phone.Store.Payments[1].Provider, phone.Store.Bills[1].Paid));
            phone.Do("ok");
            Assert.Contains("== Trattoria Floriańska ==", phone.Screen);
        }

        [Fact]
        public void OrdersListShowsTheOrdersOfAllRestaurantsAndWhichAreUnpaid()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Tap("Trattoria Floriańska");
            Order(phone, "Bruschetta", "Gotówka");
            Confirm(phone);
            phone.Do("ok");
            // Back to the restaurant list to order from the other restaurant.
            phone.Do("back");
            phone.Tap("Bistro Kazimierz");
            // "Płatność online" places the order without paying, which the list then flags.
            Order(phone, "Żurek", "Płatność online");
            Confirm(phone);
            phone.Do("ok");
            OpenOrders(phone);
            // The list numbers orders newest first and marks only the unpaid online order.
            Assert.Matches(@"\[1\] - Zamówienie - .* \| Nowe \| Nieopłacone! \| Żurek\n\[2\] - Zamówienie - .* \| Nowe \| Bruschetta\n", phone.Screen);
        }

        [Fact]
        public void OrderDetailShowsStatusDishesCostsPointsAndSum()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Tap("Bistro Kazimierz");
            phone.Tap("Dania główne");
            phone.Tap("Pierogi ruskie");
            phone.Tap("9 sztuk");
            // A size option and an addition, both shown in the detail row below.
            phone.Tap("Skwarki");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("(cart.svg)");
            phone.Tap("Dostawa i płatności");
            phone.Tap("Dostawa pod adres");
            phone.Pick("choice: Wybierz adres", "Jan Kowalski");
            phone.Tap("Gotówka");
            phone.Tap("Realizuj zamówienie");
            phone.Tap("Wykorzystaj punkty");
            Confirm(phone);
            phone.Do("ok");
            OpenOrders(phone);
            phone.Tap("Pierogi ruskie");
            // The detail shows the chosen delivery and payment as disabled, selected radio rows.
            Assert.Contains("Status zamówienia\nNowe\nSposób dostawy\n(o) Dostawa pod adres (disabled)\nSposób płatności\n(o) Gotówka (disabled)", phone.Screen);
            Assert.Contains("- 1 | Pierogi ruskie | 30.00 PLN | 9 sztuk, skwarki\nKoszt dostawy 6.00 PLN", phone.Screen);
            // 30.00 for the dish + 6.00 delivery + 1.00 packaging − 3.00 for 300 points = 34.00.
            Assert.Contains("Wykorzystane punkty: 300\nKoszt opakowania 1.00 PLN\nSuma 34.00 PLN", phone.Screen);
        }

        [Fact]
        public void PayingLaterAsksForAnEmailAndOpensThePayment()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Tap("Bistro Kazimierz");
            Order(phone, "Żurek", "Płatność online");
            Confirm(phone);
            phone.Do("ok");
            OpenOrders(phone);
            phone.Tap("Żurek");
            // The detail page shows the same unpaid badge as the list.
            Assert.Contains("Nowe\nNieopłacone!", phone.Screen);
            Assert.Contains("(o) Płatność online (disabled)", phone.Screen);
            // "Zapłać" opens a dialog that asks for payment data.
            phone.Tap("Zapłać");
            Assert.Contains("Dane do płatności", phone.Screen);
            phone.Fill("E-mail", "jan@example");
            phone.Tap("OK");
            // A malformed e-mail keeps the dialog open with an inline message.
            Assert.Contains("Nieprawidłowy adres e-mail!", phone.Screen);
            phone.Fill("E-mail", "jan.kowalski@example.com");
            phone.Tap("OK");
            // Single shows that the refused e-mail did not start a payment.
            var payment = phone.Store.Payments.Single();
            Assert.Contains($"web: http://kazimierz.dine-app.example/payments/callback?token={payment.Token}", phone.Screen);
            Assert.Contains("alert: Błąd!: Inicjowanie płatności nie powiodło się", phone.Screen);
            // The payment is tied to the bill being paid and carries the e-mail given in the
            // dialog.
            Assert.Equal((phone.Store.Bills[0].Id, "jan.kowalski@example.com"), (payment.BillId, payment.Email));
            // Paid only when the test says so, as the provider would; then the badge is gone.
            phone.Do("ok");
            // The payment already exists here, so it is marked directly, without PayNext.
            phone.Store.MarkPaid(payment.Token);
            phone.Do("menu");
            phone.Tap("Menu");
            // Leaving and reopening the orders list reloads it with the paid state.
            OpenOrders(phone);
            Assert.DoesNotContain("Nieopłacone!", phone.Screen);
        }
    }
}
