/*
 * Drives the table reservation and the delivery-time picker through the phone, which runs the app
 * against the in-process server, and checks both the screens and what the server stored. The slot
 * checks compute the expected first slot from the clock both before and after the screen opens,
 * because the clock can cross a step boundary in between. Successive slots are compared modulo a
 * day, so lists that run past midnight still pass.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class ReservationTests
    {
        // The choices of the picker under a label.
        static string[] Choices(Phone phone, string label) =>
            Regex.Match(phone.Screen, label + @"\n\[\d+\] choice: [^\[]*\[(.*)\]").Groups[1].Value.Split(", ");

        // The first slot: an hour after the Trattoria opens (10:00) or after now rounded up to the
        // step, whichever is later.
        static DateTime FirstSlot(DateTime now, int step)
        {
            // Rounds the minutes up to the step. At 14:07 with step 30, (7 + 29) / 30 * 30 = 30
            // gives 14:30, so the slot is 15:30. At 14:00 the time stays 14:00. At 08:00 the
            // opening time wins, which gives 11:00.
            var rounded = now.Date.AddHours(now.Hour).AddMinutes((now.Minute + step - 1) / step * step);
            var open = now.Date.AddHours(10);
            return (rounded > open ? rounded : open).AddHours(1);
        }

        static void AssertSlots(string[] slots, DateTime before, int step, string last)
        {
            // No slot when the first would come after the last, a time of today.
            if (slots.Length == 0)
            {
                // An empty list passes only if the first slot computed now lies after the last
                // time on the day of before.
                Assert.True(FirstSlot(DateTime.Now, step) > before.Date.Add(TimeSpan.Parse(last)));
                return;
            }
            Assert.Contains(slots[0], new[] { FirstSlot(before, step).ToString("HH:mm"), FirstSlot(DateTime.Now, step).ToString("HH:mm") });
            var times = slots.Select(TimeSpan.Parse).ToList();
            // Pairs each slot with the one before it. Adding 1440 and taking the remainder makes
            // 23:30 to 00:00 count as (0 - 1410 + 1440) % 1440 = 30 minutes.
            Assert.All(times.Skip(1).Zip(times), p => Assert.Equal(step, ((p.First - p.Second).TotalMinutes + 1440) % 1440));
            // With a single slot only the first-slot check applies; the last time is compared from
            // two slots on.
            if (slots.Length > 1)
                Assert.Equal(last, slots[^1]);
        }

        [Fact]
        public void ReservingATableStoresTheChosenSlotTableAndPeople()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Zarezerwuj stolik");
            // The phone field is already filled before anything is typed, and the stored
            // reservation later carries this number.
            Assert.Contains("input: +48600100200", phone.Screen);
            phone.Tap("Zarezerwuj");
            Assert.Contains("alert: Uwaga!: Proszę wybrać stolik do rezerwacji", phone.Screen);
            phone.Do("ok");
            // A table without a time is refused too.
            phone.Pick("[Stolik 1", "Stolik 1");
            Assert.Contains("alert: Błąd!: Ups.. Coś poszło nie tak", phone.Tap("Zarezerwuj"));
            phone.Do("ok");
            var tomorrow = DateTime.Today.AddDays(1);
            phone.Pick("date:", tomorrow.ToString("yyyy-MM-dd"));
            // The last slot, 01:00, is after midnight: the night after the chosen date.
            phone.Pick("choice:", Choices(phone, "Godzina")[^1]);
            phone.Pick("stepper:", "3");
            // With three people the table list starts at Stolik 2. The pick below therefore finds
            // the picker by "[Stolik 2" rather than "[Stolik 1".
            Assert.Equal(new[] { "Stolik 2", "Stolik 3" }, Choices(phone, "Nr stolika"));
            phone.Pick("[Stolik 2", "Stolik 2");
            phone.Fill("Imię", "Jan");
            phone.Type("text:", "Przy oknie");
            phone.Tap("Zarezerwuj");
            Assert.Contains("alert: Sukces: Rezerwacja w trakcie realizacji", phone.Screen);
            var reservation = Assert.Single(phone.Store.Reservations);
            // Stolik 2 is stored as table id 142.
            Assert.Equal((142L, 3, "Jan", "+48600100200", "Przy oknie"), (reservation.TableId, reservation.PeopleNumber, reservation.FirstName, reservation.PhoneNumber, reservation.Description));
            Assert.Equal(tomorrow.AddDays(1).AddHours(1), reservation.Start);
        }

        [Fact]
        public void GuestsSeeTheLoginViewOnTheReservationPage()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Tap("Trattoria Floriańska");
            phone.Tap("Zarezerwuj stolik");
            Assert.DoesNotContain("Wymagane logowanie użytkownika", phone.Screen);
            phone.Do("menu");
            phone.Tap("(draw.svg)");
            phone.Tap("toolbar: Wyloguj");
            phone.Tap("Wróć");
            Assert.Contains("== Rezerwacja stolika ==", phone.Screen);
            Assert.Contains("Wymagane logowanie użytkownika", phone.Screen);
        }

        [Fact]
        public void DeliveryAndReservationTimesFollowTheOpeningHours()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Tap("Trattoria Floriańska");
            // Taken just before the page opens, so FirstSlot(before) and FirstSlot(now) bracket
            // the moment the slots were computed.
            var before = DateTime.Now;
            phone.Tap("Zarezerwuj stolik");
            // Half-hour slots until three hours after closing (22:00).
            AssertSlots(Choices(phone, "Godzina"), before, 30, "01:00");
            phone.Do("back");
            phone.Tap("Bruschetta");
            phone.Tap("Dodaj do zamówienia");
            phone.Tap("(cart.svg)");
            before = DateTime.Now;
            phone.Tap("Dostawa i płatności");
            var delivery = Choices(phone, "Czas dostarczenia");
            Assert.Equal("Możliwie najszybciej", delivery[0]);
            // Quarter-hour slots until closing less the 30 minutes the kitchen needs.
            AssertSlots(delivery[1..], before, 15, "21:30");
        }
    }
}
