/*
 * Covers app start, the flyout and app-wide settings through the Phone harness, checking the
 * screen text, the server store and the app's SQLite database under the phone's home folder. The
 * first start creates a guest account, and later starts reuse it. If the server no longer knows
 * the stored guest, a new one is made. Language changes are fetched from the server and survive
 * restarts. StopServer lets a test check how a failing request is reported.
 */
using System.IO;
using System.Linq;
using SQLite;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartLogsInAsGuestAndTheNextStartReusesThatGuest()
        {
            using var phone = new Phone();
            Assert.Contains("== Wybór restauracji ==", phone.Screen);
            Assert.Contains("Trattoria Floriańska", phone.Screen);
            // The first start adds exactly one guest user to the store. Later starts must not add
            // another.
            var guest = Assert.Single(phone.Store.Data.Users, u => u.IsGuest);
            // No user was stored before the first start, so no topic is subscribed then.
            Assert.DoesNotContain("push:", phone.Screen);

            phone.Restart();
            Assert.Single(phone.Store.Data.Users, u => u.IsGuest);
            // The multiline anchors make the match exact: for guest id 1, a line reading "topic
            // 12" would not match.
            Assert.Matches($"(?m)^push: subscribed to topic {guest.Id}$", phone.Screen);

            // A guest the server no longer knows is replaced by a new one, whose topic is subscribed.
            phone.Store.Data.Users.Remove(guest);
            phone.Restart();
            // After the stored guest is deleted from the server, a restart must leave exactly one
            // guest, the newly created one.
            var next = Assert.Single(phone.Store.Data.Users, u => u.IsGuest);
            Assert.Matches($"(?m)^push: subscribed to topic {next.Id}$", phone.Screen);
        }

        [Fact]
        public void FlyoutListsThePagesAndOpensThem()
        {
            using var phone = new Phone();
            phone.Do("menu");
            Assert.Contains("button: Logowanie", phone.Screen);
            // No restaurant has been chosen yet, so the flyout lists no numbered Menu entry.
            Assert.DoesNotContain("] Menu", phone.Screen);
            Assert.Contains("== Zamówienia ==", phone.Tap("Zamówienia"));
            phone.Do("menu");
            Assert.Contains("== Zmiana języka ==", phone.Tap("Zmiana języka"));
            phone.Do("menu");
            Assert.Contains("== Aplikacja ==", phone.Tap("Aplikacja"));
            phone.Do("menu");
            phone.Tap("Wybór restauracji");
            phone.Tap("Bistro Kazimierz");

            // A chosen restaurant adds its menu and names it under the list.
            phone.Do("menu");
            // The flyout shows the chosen restaurant after the list entry, separated by " | ".
            Assert.Contains("Wybór restauracji | Bistro Kazimierz", phone.Screen);
            phone.Tap("Zamówienia");
            phone.Do("menu");
            // The Menu entry opens the page titled with the chosen restaurant's name.
            Assert.Contains("== Bistro Kazimierz ==", phone.Tap("Menu"));
        }

        [Fact]
        public void LanguageChangeTranslatesTheAppFromTheServerAndLastsAcrossStarts()
        {
            using var phone = new Phone();
            phone.Do("menu");
            phone.Tap("Zmiana języka");
            // Tapping EN re-renders the language page itself in English.
            Assert.Contains("== Change language ==", phone.Tap("EN"));
            phone.Do("menu");
            Assert.Contains("Choose a restaurant", phone.Screen);
            Assert.Contains("Orders", phone.Screen);

            // The built-in texts are Polish: English on start comes from the server's translations.
            Assert.Contains("== Choose a restaurant ==", phone.Restart());
        }

        [Fact]
        public void LanguageChangeWithoutTheServerShowsAnError()
        {
            using var phone = new Phone();
            phone.Do("menu");
            phone.Tap("Zmiana języka");
            phone.StopServer();
            // With the server stopped, the language change fails with the generic error alert.
            Assert.Contains("alert: Błąd!: Ups.. Coś poszło nie tak", phone.Tap("EN"));
        }

        [Fact]
        public void AboutPageShowsTheVersionAndOpensTheLegalPagesFromTheMainSettings()
        {
            using var phone = new Phone();
            phone.Do("menu");
            // The version is expected as two or more numbers separated by dots after "ver.", for
            // example "ver. 1.0".
            Assert.Matches(@"ver\. \d+\.\d+", phone.Tap("Aplikacja"));
            Assert.Contains("browser: https://dine-app.example/regulamin", phone.Tap("link: Regulamin"));
            Assert.Contains("browser: https://dine-app.example/polityka-prywatnosci", phone.Tap("link: Polityka prywatności"));
        }

        [Fact]
        public void AndroidHeadKeepsTheDatabaseInDocumentsAndSubscribesTheUserAtLogin()
        {
            using var phone = new Phone();
            var guest = phone.Store.Data.Users.Single(u => u.IsGuest);
            using (var db = new SQLiteConnection(Path.Combine(phone.Home, "Documents", "EWaiter.db")))
                Assert.Equal(guest.Id, db.ExecuteScalar<long>("select UserId from User"));

            phone.LogIn("jan", "haslo123");
            // Logging in as jan subscribes to his topic, 1.
            Assert.Matches("(?m)^push: subscribed to topic 1$", phone.Screen);
        }
    }
}
