/*
 * Drives the app's account flows through the Phone harness and checks each step twice: in the
 * screen text that Tap, Fill and Do return, and in the server store and its outbox of mail and
 * SMS. Most tests either start as a guest and open the flyout's login or registration buttons, or
 * start as the seeded user jan with password haslo123. The phone is disposed after every test.
 * Store objects are read again after each action, so the assertions see what the app's requests
 * changed.
 */
using System.IO;
using System.Linq;
using SQLite;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Fills the five registration fields by their labels. The phone number is fixed, so tests
        /// that check the stored user or the SMS outbox expect "+48 600 300 400". The password and
        /// its confirmation are passed separately so that a mismatch can be tested.
        /// </summary>
        static void FillRegistration(Phone phone, string email, string login, string password, string repeat)
        {
            phone.Fill("E-mail", email);
            phone.Fill("Login", login);
            phone.Fill("Telefon", "+48 600 300 400");
            phone.Fill("Hasło", password);
            phone.Fill("Potwierdź hasło", repeat);
        }

        /// <summary>
        /// Looks jan up in the server store on every call, so each assertion sees his current
        /// record; Single throws if the login is missing or duplicated.
        /// </summary>
        static Server.User Jan(Phone phone) => phone.Store.Data.Users.Single(u => u.Login == "jan");

        [Fact]
        public void LogInPutsTheLoginInTheHeaderAndARestartKeepsTheSession()
        {
            using var phone = new Phone("jan", "haslo123");
            // After logging in as jan the harness shows the push subscription for topic 1, the
            // same topic that logging out later unsubscribes from.
            Assert.Contains("push: subscribed to topic 1", phone.Screen);
            // The session is kept by its token, not by the password.
            using (var db = new SQLiteConnection(Path.Combine(phone.Home, "Documents", "EWaiter.db")))
                Assert.Null(db.ExecuteScalar<string>("select Password from User"));
            // The login stands on a line of its own in the flyout header, so the newlines keep it
            // from matching inside a longer word.
            Assert.Contains("\njan\n", phone.Do("menu"));
            Assert.DoesNotContain("button: Logowanie", phone.Screen);

            // Restart returns the new screen, and the subscription appearing again shows that the
            // stored session logged the user back in.
            Assert.Contains("push: subscribed to topic 1", phone.Restart());
            Assert.Contains("\njan\n", phone.Do("menu"));
            // The wallet is only reachable with a logged-in session, so this line checks the
            // restored session against the server.
            Assert.Contains("Twój portfel: 300 pkt.", phone.Tap("Strefa korzyści"));
        }

        [Fact]
        public void LogInNeedsBothFieldsAndAWrongPasswordShowsTheErrorAndTheReminderLink()
        {
            using var phone = new Phone();
            phone.Do("menu");
            phone.Tap("button: Logowanie");
            Assert.DoesNotContain("Nie pamiętasz hasła?", phone.Screen);
            // Counting by Split: with both fields empty the text splits into three parts around
            // two "Wymagane!" markers, so Length - 1 is 2.
            Assert.Equal(2, phone.Tap("button: Zaloguj").Split("Wymagane!").Length - 1);
            phone.Fill("Login", "jan");
            // The marker must sit directly under the empty password input. The next line checks
            // that the filled login field no longer carries one.
            Assert.Contains("Hasło\n[2] input: \nWymagane!", phone.Tap("button: Zaloguj"));
            Assert.DoesNotContain("jan\nWymagane!", phone.Screen);

            phone.Fill("Hasło", "zle-haslo");
            phone.Tap("button: Zaloguj");
            Assert.Contains("Nieprawidłowy login lub hasło", phone.Screen);
            // The reminder link is absent before any attempt (checked above) and appears only
            // after the refused login.
            Assert.Contains("Nie pamiętasz hasła?", phone.Screen);
            // Once both fields are filled, the required-field markers are gone even though the
            // login itself failed.
            Assert.DoesNotContain("Wymagane!", phone.Screen);
            Assert.Contains("== Rejestracja ==", phone.Tap("Nie masz konta? Zarejestruj się"));
        }

        [Fact]
        public void ResetPasswordChecksTheAddressAndMailsAKnownOne()
        {
            using var phone = new Phone();
            phone.Do("menu");
            phone.Tap("button: Logowanie");
            phone.Fill("Login", "jan");
            phone.Fill("Hasło", "zle-haslo");
            phone.Tap("button: Zaloguj");
            // The reset page is reached only through the link shown after a failed login, so the
            // test first fails a login.
            Assert.Contains("== Resetowanie hasła ==", phone.Tap("Nie pamiętasz hasła?"));

            // An address without "@" is refused with an inline message, before any alert.
            phone.Fill("E-mail", "jan.example.com");
            Assert.Contains("Nieprawidłowy adres e-mail!", phone.Tap("button: Zresetuj hasło"));
            phone.Fill("E-mail", "nikt@example.com");
            Assert.Contains("alert: Błąd!: Nie znamy tego adresu e-mail", phone.Tap("button: Zresetuj hasło"));
            phone.Do("ok");
            // An unknown address produces an error alert and no mail.
            Assert.Empty(phone.Store.Outbox);

            phone.Fill("E-mail", "jan@example.com");
            Assert.Contains("alert: Sukces: Na podany adres e-mail wysłano wiadomość", phone.Tap("button: Zresetuj hasło"));
            // The single mail must carry jan's password as the store holds it after the reset, so
            // Jan(phone) is read only after the tap.
            Assert.Equal("jan@example.com: Nowe hasło do konta jan: " + Jan(phone).Password, Assert.Single(phone.Store.Outbox));
        }

        [Fact]
        public void RegistrationWithAReferrerQrCreatesTheUserAndOpensTheSmsPage()
        {
            using var phone = new Phone();
            phone.Do("menu");
            phone.Tap("button: Rejestracja");
            FillRegistration(phone, "ola@example.com", "ola", "tajne12", "tajne12");
            phone.Tap("button: Zeskanuj");
            // Text that is not a referral code leaves the camera open.
            Assert.DoesNotContain("app crashed", phone.Do("scan hello"));
            Assert.Contains("(camera: point it at a QR code)", phone.Screen);
            // This payload carries the referrer's id 1, the same JSON the benefits tab encodes in
            // its QR code.
            Assert.Contains("Zeskanowano kod QR!", phone.Do("scan {\"id\":1,\"systemName\":\"ewaiter\"}"));
            phone.Tap("button: Zarejestruj");

            Assert.Contains("button: Wyślij ponownie SMS", phone.Screen);
            var user = phone.Store.Data.Users.Single(u => u.Login == "ola");
            // The stored fields are compared as one tuple. RefferedUserId must equal the id taken
            // from the scanned code.
            Assert.Equal(("ola@example.com", "+48 600 300 400", "tajne12", 1L), (user.Email, user.Phone, user.Password, user.RefferedUserId));
            // Registration sends exactly one SMS with the verification code saved on the new user.
            Assert.Equal("+48 600 300 400: Twój kod weryfikacyjny: " + user.SmsCode, Assert.Single(phone.Store.Outbox));
        }

        [Fact]
        public void RegistrationChecksTheFieldsInOrderThenShowsTheServersRefusal()
        {
            using var phone = new Phone();
            phone.Do("menu");
            phone.Tap("button: Rejestracja");
            // The user count is taken before any attempt so the test can show that refused
            // registrations add no user.
            var users = phone.Store.Data.Users.Count;
            string Register() => phone.Tap("button: Zarejestruj");

            FillRegistration(phone, "ola.example.com", "", "abc", "");
            // The e-mail, login and password are all invalid here, yet only the e-mail message
            // shows. The later steps fix one field at a time and expect exactly the next message.
            Assert.Contains("Nieprawidłowy adres e-mail!", Register());
            Assert.DoesNotContain("Podany login jest zbyt krótki", phone.Screen);
            phone.Fill("E-mail", "ola@example.com");
            Assert.Contains("Podany login jest zbyt krótki", Register());
            Assert.DoesNotContain("Nieprawidłowy adres e-mail!", phone.Screen);
            phone.Fill("Login", "ola");
            Assert.Contains("Podane hasło jest zbyt krótkie", Register());
            phone.Fill("Hasło", "tajne12");
            Assert.Contains("Podane hasła nie są identyczne!", Register());
            // Once the passwords are long enough, the length message is cleared and only the
            // mismatch is reported.
            Assert.DoesNotContain("zbyt krótkie", phone.Screen);
            Assert.Equal(users, phone.Store.Data.Users.Count);

            phone.Fill("E-mail", "jan@example.com");
            phone.Fill("Potwierdź hasło", "tajne12");
            Assert.Contains("Adres e-mail jest zajęty", Register());
            // After the refusal the registration page stays open and the store is unchanged.
            Assert.Contains("button: Zarejestruj", phone.Screen);
            Assert.Equal(users, phone.Store.Data.Users.Count);
        }

        [Fact]
        public void SmsCodeFromTheAccountPageVerifiesItAndAWrongOneIsRefused()
        {
            using var phone = new Phone();
            phone.Do("menu");
            phone.Tap("button: Rejestracja");
            FillRegistration(phone, "ola@example.com", "ola", "tajne12", "tajne12");
            phone.Tap("button: Zarejestruj");
            var user = phone.Store.Data.Users.Single(u => u.Login == "ola");
            // Closes the SMS page opened by registration, then logs in as the new, unverified user
            // to reach verification from the account page.
            phone.Tap("button: X");
            phone.LogIn("ola", "tajne12");
            phone.Do("menu");
            phone.Tap("(draw.svg)");
            phone.Tap("button: Zweryfikuj konto");
            phone.Fill("Kod", "0000");
            Assert.Contains("alert: Informacja: Nieprawidłowy kod", phone.Tap("button: Potwierdź"));
            phone.Do("ok");

            Assert.Contains("alert: Informacja: Wysłaliśmy nowy kod SMS", phone.Tap("button: Wyślij ponownie SMS"));
            phone.Do("ok");
            // Two messages in the outbox: the one sent at registration and the one just resent.
            Assert.Equal(2, phone.Store.Outbox.Count);

            // LastSmsCode gives the newest code for the user, so it is the resent code that is
            // confirmed here.
            phone.Fill("Kod", phone.Store.LastSmsCode(user.Id));
            Assert.Contains("alert: Informacja: Konto zostało zweryfikowane", phone.Tap("button: Potwierdź"));
            // The store's user object is the one read before verification, so its Activated field
            // shows the server's change.
            Assert.Equal(1, user.Activated);
            Assert.Contains("== Dane użytkownika ==", phone.Do("ok"));
        }

        [Fact]
        public void AccountDataSavesThePhoneAndShowsTheServersRefusal()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Do("menu");
            Assert.Contains("== Dane użytkownika ==", phone.Tap("(draw.svg)"));
            // The e-mail is shown but cannot be edited, and jan is offered no verification button.
            Assert.Contains("input: jan@example.com (disabled)", phone.Screen);
            Assert.DoesNotContain("Zweryfikuj konto", phone.Screen);

            phone.Fill("Telefon", "+48 600 999 888");
            Assert.Contains("alert: Sukces: Dane użytkownika zostały zaktualizowane", phone.Tap("button: Zapisz"));
            // The typed "+48 600 999 888" is stored without spaces as "+48600999888".
            Assert.Equal("+48600999888", Jan(phone).Phone);
            phone.Do("ok");

            phone.Fill("Telefon", "12");
            Assert.Contains("alert: Błąd!: Nieprawidłowy numer telefonu", phone.Tap("button: Zapisz"));
            // A refused number leaves the stored phone as it was after the previous save.
            Assert.Equal("+48600999888", Jan(phone).Phone);
        }

        [Fact]
        public void AddressesAreAddedEditedAndDeleted()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Do("menu");
            phone.Tap("(draw.svg)");
            Assert.Contains("== Dodaj adres ==", phone.Tap("DODAJ"));
            phone.Fill("Imię", "Anna");
            // Saving with required fields empty shows the inline marker and adds nothing.
            Assert.Contains("Wymagane!", phone.Tap("button: Zapisz"));
            phone.Fill("Miasto", "Kraków");
            phone.Fill("Kod pocztowy", "31-019");
            phone.Fill("Nr domu", "5");
            // With city, postal code and house number filled but no street, saving ends in an
            // error alert instead.
            Assert.Contains("alert: Błąd!: Uzupełnij imię i adres", phone.Tap("button: Zapisz"));
            phone.Do("ok");
            // Jan still has only his seeded address after both refused saves.
            Assert.Single(Jan(phone).Addresses);

            phone.Fill("Ulica", "Floriańska");
            // A phone typed and cleared again is saved empty, and the address still opens to edit.
            phone.Fill("Telefon", "6");
            phone.Fill("Telefon", "");
            Assert.Contains("alert: Sukces: Adres został dodany", phone.Tap("button: Zapisz"));
            // The list line joins name, street with house number, then postal code and city.
            Assert.Contains("- Anna , Floriańska 5, 31-019 Kraków", phone.Do("ok"));
            Assert.Equal("Floriańska", Jan(phone).Addresses.Last().Street);

            Assert.Contains("== Edytuj adres ==", phone.Tap("Anna , Floriańska 5"));
            phone.Fill("Ulica", "Grodzka");
            Assert.Contains("alert: Sukces: Edytowano adres", phone.Tap("button: Zapisz"));
            Assert.Contains("- Anna , Grodzka 5, 31-019 Kraków", phone.Do("ok"));
            // Editing changes the address in place: the count stays at two and the last address
            // now has the new street.
            Assert.Equal(2, Jan(phone).Addresses.Count);
            Assert.Equal("Grodzka", Jan(phone).Addresses.Last().Street);

            // the trash icon follows its row
            Assert.Contains("alert: Sukces: Adres został usunięty", phone.Do($"tap {phone.Number("Anna , Grodzka 5") + 1}"));
            Assert.DoesNotContain("Anna", phone.Do("ok"));
            Assert.Contains("Rynek Główny 1", phone.Screen);
            // Only the seeded Rynek Główny address remains after the deletion.
            Assert.Equal("Rynek Główny", Assert.Single(Jan(phone).Addresses).Street);
        }

        [Fact]
        public void LogOutReturnsToTheGuest()
        {
            using var phone = new Phone("jan", "haslo123");
            phone.Do("menu");
            phone.Tap("(draw.svg)");
            Assert.Contains("Wylogowano pomyślnie!", phone.Tap("toolbar: Wyloguj"));
            // Leaving the logout page unsubscribes jan's topic and returns to the restaurant list.
            Assert.Contains("push: unsubscribed from topic 1", phone.Tap("button: Wróć"));
            Assert.Contains("== Wybór restauracji ==", phone.Screen);
            phone.Do("menu");
            Assert.Contains("Witaj!", phone.Screen);
            Assert.Contains("button: Logowanie", phone.Screen);
            Assert.DoesNotContain("Strefa korzyści", phone.Screen);
            // After a restart the flyout still offers login, so the logout was stored and did not
            // last only for one run.
            phone.Restart();
            Assert.Contains("button: Logowanie", phone.Do("menu"));
        }
    }
}
