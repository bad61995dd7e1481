/*
 * Exercises the benefits area of the seeded user jan: the points wallet with voucher redemption,
 * the referral tab with its QR code and copyable link, and the awards tab. Each test gets a phone
 * already logged in and showing the benefits page.
 */
using System.Linq;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class BenefitsTests
    {
        /// <summary>
        /// The returned phone is owned by the caller, which disposes it with using.
        /// </summary>
        static Phone Benefits()
        {
            var phone = new Phone("jan", "haslo123");
            phone.Do("menu");
            phone.Tap("Strefa korzyści");
            return phone;
        }

        [Fact]
        public void PointsShowTheBalanceAndAVoucherAddsToItOnce()
        {
            using var phone = Benefits();
            // 300 points are shown as 3 PLN, and 800 later as 8 PLN, so each 100 points count as 1
            // PLN.
            Assert.Contains("Twój portfel: 300 pkt.  (3 PLN)", phone.Screen);
            // Tapping redeem with the voucher field empty shows no alert at all.
            Assert.DoesNotContain("alert", phone.Tap("button: Wykorzystaj voucher"));

            phone.Type("wprowadź voucher", "KRAK-OW00-0000-0500");
            Assert.Contains("alert: Sukces: Dodano 500 pkt.", phone.Tap("button: Wykorzystaj voucher"));
            Assert.Contains("Twój portfel: 800 pkt.  (8 PLN)", phone.Do("ok"));
            // The server store itself holds the new balance: 300 + 500 = 800.
            Assert.Equal(800, phone.Store.Data.Users.Single(u => u.Login == "jan").Points);

            // Redeeming the same code again is refused and the balance stays at 800.
            Assert.Contains("alert: Błąd!: Ten voucher został już wykorzystany", phone.Tap("button: Wykorzystaj voucher"));
            Assert.Contains("Twój portfel: 800 pkt.", phone.Do("ok"));
        }

        [Fact]
        public void ReferralTabShowsTheLinkAndCopiesItAndAwardsTabShowsItsText()
        {
            using var phone = Benefits();
            const string link = "http://panel.dine-app.example/register/1";
            phone.Tap("top tab: Polecenia");
            // The QR holds what the registration scanner reads; the link and the copy keep the URL.
            Assert.Contains("QR_CODE: {\"id\":1,\"systemName\":\"ewaiter\"}\n", phone.Screen);
            Assert.Contains("text: " + link, phone.Screen);
            phone.Tap("(clipboard_text_outline.svg)");
            Assert.Contains("clipboard: " + link, phone.Screen);
            // Copying puts the link on the clipboard and confirms it with a popup.
            Assert.Contains("popup: Skopiowano!", phone.Screen);

            Assert.Contains("Nagrody dostępne już wkrótce.", phone.Tap("top tab: Nagrody"));
        }
    }
}
