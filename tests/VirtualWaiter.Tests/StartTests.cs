using Xunit;

namespace VirtualWaiter.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLogsInAsGuestAndShowsRestaurantsNearTheDevice()
        {
            using var phone = new Phone();
            Assert.Contains("== Wybór restauracji ==", phone.Screen);
            Assert.Contains("Trattoria Floriańska", phone.Screen);
            Assert.Single(phone.Store.Data.Users, u => u.IsGuest);
        }
    }
}
