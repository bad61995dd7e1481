using Xunit;

namespace VirtualWaiter.Tests
{
    public class CheckoutTests
    {
        [Fact]
        public void GuestOrdersForPickupAndPaysCash()
        {
            using var phone = new Phone();
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Bruschetta");
            phone.Tap("Dodaj do zamówienia");
            Assert.Contains("popup: Dodano do koszyka!", phone.Screen);
            phone.Tap("(cart.svg)");
            phone.Tap("Dostawa i płatności");
            phone.Tap("Odbiór osobisty");
            phone.Tap("Gotówka");
            phone.Fill("Telefon", "600100200");
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("Suma 13.00 PLN", phone.Screen);
            phone.Tap("[ ]");
            phone.Tap("Realizuj zamówienie");
            Assert.Contains("alert: Informacja: Zamówienie zostało złożone", phone.Screen);
            Assert.Single(phone.Store.Bills);
        }
    }
}
