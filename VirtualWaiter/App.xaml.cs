/*
 * Sets up shared UI state and signs the device in when the app starts. The constructor forces the
 * light theme, initializes the libraries, installs AppShell as the main page and fills the
 * application resource dictionary with Polish default texts. OnStart then either restores the
 * stored user's access token or calls GuestLogin. GuestLogin stores a guest user and saves its
 * login in preferences for the next guest request. After that, LoadTranslationsAsync overwrites
 * the default texts with ones fetched from the server. Shell.Current must be the AppShell set in
 * the constructor, because both sign-in paths cast it and set its view model.
 */
using System;
using System.Threading.Tasks;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VirtualWaiter.Models.SQLite;
using VirtualWaiter.Interfaces;

namespace VirtualWaiter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// These are process-wide values held in static properties. Nothing in this class reads or
        /// writes them, and they are not saved, so they start as null on every launch.
        /// </summary>
        public static string SelectedRestaurantHostname { get; set; }
        public static string SelectedRestaurantName { get; set; }
        public static string SelectedRestaurantImage { get; set; }

        /// <summary>
        /// InitializeComponent loads the XAML resources first, and the default texts are added to
        /// that same dictionary afterward.
        /// </summary>
        public App()
        {
            InitializeComponent();

            // Forces the light theme whatever the device setting is.
            Application.Current.UserAppTheme = OSAppTheme.Light;

            // The steps run in order and any exception ends the block silently, so a failure skips
            // every later step; InitLanguageDictionary then never runs and the keys it adds are
            // absent.
            try
            {
                Sharpnado.HorizontalListView.Initializer.Initialize(true, false);
                PelviTro.App.Current.Init(Current.Resources);
                // VersionTracking.Track records the current app version and build in
                // Xamarin.Essentials storage, where its other members read them later.
                VersionTracking.Track();
                // OnStart and GuestLogin cast Shell.Current to AppShell, so the shell has to be
                // installed here, before start.
                MainPage = new AppShell();
                InitLanguageDictionary();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// As an async void override it is not awaited by the runtime, so failures must be handled
        /// inside; the catch below turns any exception from sign-in, preferences or translation
        /// loading into one alert.
        /// </summary>
        protected override async void OnStart()
        {
            try
            {
                // A stored user with a non-empty access token is reused as is; otherwise,
                // including when no user is stored at all, a guest login is requested.
                var user = DatabaseHelper.GetCurrentUser();
                if (user == null || string.IsNullOrEmpty(user.AccessToken))
                {
                    // Awaited so that the guest's token and stored record exist before the steps
                    // below run.
                    await GuestLogin();
                }
                else
                {
                    // Any stored user with a token takes this branch, guests included: the header
                    // shows the stored Login and the sign-in buttons are hidden, the opposite of
                    // what a fresh guest login sets.
                    var shell = Shell.Current as AppShell;
                    shell.ViewModel.WelcomeHeaderText = user.Login ?? "";
                    shell.ViewModel.AreButtonsVisible = false;
                    // The token is set here, before the translation request further down is made.
                    BaseViewModel.HttpConnection.SetAuthorizationToken(user.AccessToken);
                }
                // Every start writes 0 under this key, so the only-with-delivery filter does not
                // carry over from an earlier session.
                Preferences.Set("OnlyWithDelivery", 0);
                Preferences.Get("Lagnguage", "PL");
                Current.Resources["add"].ToString();

                // Reached after either sign-in path, even when guest login failed, because a
                // failed guest login only shows its own alert and returns normally.
                await LoadTranslationsAsync();

                if (user != null)
                {
                    // This uses the user stored now, the new guest after a guest login. On a first
                    // start, when no user is stored yet, no subscription is made here even if
                    // GuestLogin succeeds.
                    DependencyService.Get<ISubscribe>().SubscribeToNotifications(DatabaseHelper.GetCurrentUser().UserId.ToString());
                }
            }
            catch (Exception)
            {
                // The alert texts are looked up by key in the same dictionary that
                // InitLanguageDictionary and the server translations fill.
                var rd = Current.Resources;
                await Current.MainPage.DisplayAlert(rd["error"].ToString(), rd["oops"].ToString(), rd["ok"].ToString());
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Uses Add rather than the indexer, and ResourceDictionary.Add throws on a key that is
        /// already present, so this must run once and before any of these keys exist.
        /// LoadTranslationsAsync later replaces values through the indexer, which accepts existing
        /// keys. These Polish strings remain the visible texts for every key the server does not
        /// return.
        /// </summary>
        private void InitLanguageDictionary()
        {
            var rd = Current.Resources;

            rd.Add("add", "Dodaj");
            rd.Add("tabDashboardName", "Zamów");
            rd.Add("additions", "Dodatki");
            rd.Add("addProduct", "Dodaj produkt");
            rd.Add("addToShoppingCard", "Dodaj do zamówienia");
            rd.Add("annotationsForOrder", "Uwagi do zamówienia");
            rd.Add("deliveryAddress", "Adres dostawy");
            rd.Add("deliveryMethod", "Sposób dostawy");
            rd.Add("dishAdded", "Dodano do koszyka!");
            rd.Add("emptyList", "Brak elementów do wyświetlenia");
            rd.Add("emptyShoppingCard", "Brak produktów w koszyku");
            rd.Add("orders", "Zamówienia");
            rd.Add("paymentMethod", "Sposób płatności");
            rd.Add("realizeOrder", "Realizuj zamówienie");
            rd.Add("regulatesAgreement", "Oświadczam, że znam i akceptuję postanowienia Regulaminu oraz Politykę prywatności");
            rd.Add("regulatesAndOrderConditions", "Regulamin i warunki zamówienia");
            rd.Add("regulatesRequired", "Musisz wyrazić zgodę, aby złożyć zamówienie!");
            rd.Add("roast", "St. wysmażenia");
            rd.Add("shoppingCard", "Koszyk");
            rd.Add("sum", "Suma");
            rd.Add("summary", "Podsumowanie");
            rd.Add("emailAlreadyUsed", "Adres e-mail jest zajęty!");
            rd.Add("application", "Aplikacja");
            rd.Add("applicationGoal", "Aplikacja przeznaczona dla hoteli i restauracji. Do każdego klienta podchodzimy indywidualnie. Zapraszamy do współpracy kontakt@firma.example");
            rd.Add("error", "Błąd!");
            rd.Add("email", "E-mail");
            rd.Add("hoursOppening", "Godziny otwarcia");
            rd.Add("password", "Hasło");
            rd.Add("informations", "Informacje");
            rd.Add("legalInformations", "Informacje prawne");
            rd.Add("login", "Login");
            rd.Add("loginMenu", "Logowanie");
            rd.Add("localization", "Lokalizacja");
            rd.Add("menu", "Menu");
            rd.Add("noAccountRegister", "Nie masz konta? Zarejestruj się");
            rd.Add("cannotLoadData", "Nie udało się pobrać danych");
            rd.Add("waiterWasNotCalled", "Nie udało się wezwać kelnera");
            rd.Add("invalidEmail", "Nieprawidłowy adres e-mail!");
            rd.Add("aboutRestaurant", "O restauracji");
            rd.Add("ok", "OK");
            rd.Add("opinions", "Opinie");
            rd.Add("and", "oraz");
            rd.Add("passwordsAreDifferent", "Podane hasła nie są identyczne!");
            rd.Add("passwordToShort", "Podane hasło jest zbyt krótkie(min. 6 znaków)!");
            rd.Add("policyPrivacy", "Polityka prywatności");
            rd.Add("needWaiterHelp", "Potrzebujesz pomocy lub informacji - kelner chętnie Ci pomoże.");
            rd.Add("confirmPassword", "Potwierdź hasło");
            rd.Add("offers", "Promocje");
            rd.Add("beforeBuying", "Przed zakupem zapoznaj się z");
            rd.Add("regulates", "Regulamin");
            rd.Add("registration", "Rejestracja");
            rd.Add("price", "cena");
            rd.Add("success", "Sukces");
            rd.Add("oops", "Ups.. Coś poszło nie tak");
            rd.Add("alert", "Uwaga!");
            rd.Add("loading", "Wczytywanie...");
            rd.Add("waiterWasCalled", "Wezwano kelnera!");
            rd.Add("callWaiter", "Wezwij kelnera");
            rd.Add("restaurantChoose", "Wybór restauracji");
            rd.Add("required", "Wymagane!");
            rd.Add("loginUser", "Zaloguj");
            rd.Add("register", "Zarejestruj");
            rd.Add("save", "Zapisz");
            rd.Add("scan", "Zeskanuj");
            rd.Add("scanQrCode", "Zeskanuj kod QR znajdujący się na stoliku");
            rd.Add("changeLanguage", "Zmiana języka");
            rd.Add("paymentDetails", "Dane do płatności");
            rd.Add("tableNumber", "Nr stolika");
            rd.Add("roomNumber", "Nr pokoju");
            rd.Add("qrCode", "Kod QR pokoju");
            rd.Add("onlinePayment", "Płatność online");
            rd.Add("offer", "Promocja!");
            rd.Add("invalidDeliveryAddress", "Nieprawidłowy adres dostawy");
            rd.Add("invalidQrCode", "Nieprawidłowy QR kod");
            rd.Add("orderCreated", "Zamówienie zostało złożone");
            rd.Add("orderNotCreated", "Nie udało się złożyć zamówienia");
            rd.Add("paymentOnlineError", "Inicjowanie płatności nie powiodło się");
            rd.Add("pleaseScanQrCode", "Proszę zeskanować QR kod");
            rd.Add("pleaseSelectDeliveryAddress", "Proszę podać adres dostawy");
            rd.Add("pleaseSelectDeliveryMethod", "Proszę wybrać sposób dostawy");
            rd.Add("pleaseSelectPaymentMethod", "Proszę wybrać sposób płatności");
            rd.Add("qrCodeParseError", "Nie udało się odczytać QR kodu");
            rd.Add("connectionError", "Nie udało się nawiązać połączenia z serwerem");
            rd.Add("pleaseSelectDishConfiguration", "Proszę wybrać konfigurację dania");
            rd.Add("bundle", "Zestaw");
            rd.Add("orderDetail", "Szczegóły zamówienia");
            rd.Add("pay", "Zapłać");
            rd.Add("name", "Imię");
            rd.Add("surname", "Nazwisko");
            rd.Add("city", "Miasto");
            rd.Add("postalCode", "Kod pocztowy");
            rd.Add("street", "Ulica");
            rd.Add("houseNumber", "Nr domu");
            rd.Add("phoneNumber", "Telefon");
            rd.Add("floor", "Piętro");
            rd.Add("addressAdded", "Adres został dodany");
            rd.Add("unpaid", "Nieopłacone!");
            rd.Add("statusReleased", "Wydane");
            rd.Add("statusReady", "Gotowe");
            rd.Add("statusNew", "Nowe");
            rd.Add("statusCanceled", "Anulowane");
            rd.Add("statusAccepted", "Zaakceptowane");
            rd.Add("paid", "Opłacone");
            rd.Add("order", "Zamówienie");
            rd.Add("deliveryTime", "Czas dostarczenia");
            rd.Add("weNeedEmail", "Potrzebujemy Twojego adresu e-mail w celu realizacji płatności przez przelewy24.");
            rd.Add("weNeedPhone", "Potrzebujemy Twojego numeru telefonu w celu realizacji zamówienia.");
            rd.Add("userData", "Dane użytkownika");
            rd.Add("card", "Płatność online");
            rd.Add("cash", "Gotówka");
            rd.Add("asap", "Możliwie najszybciej");
            rd.Add("findRestaurant", "Szukaj według adresu");
            rd.Add("cityOrAddress", "Miasto, adres");
            rd.Add("accountCreated", "Na podany adres e-mail wysłaliśmy wiadomość wraz z linkiem aktywacyjnym w celu dokończenia procesu rejestracji");
            rd.Add("emptyRestaurantList", "Brak restauracji do wyświetlenia");
            rd.Add("needSelectRestaurant", "Proszę wybrać restaurację");
            rd.Add("waiterInfoForRoom", "Nie można wzywać kelnera do pokoju");
            rd.Add("addedAddres", "Dodano adres");
            rd.Add("needUserLogged", "Wymagane logowanie użytkownika");
            rd.Add("back", "Wróć");
            rd.Add("forgetPassword", "Nie pamiętasz hasła?");
            rd.Add("resetPassword", "Zresetuj hasło");
            rd.Add("resetingPassword", "Resetowanie hasła");
            rd.Add("mailSent", "Na podany adres e-mail wysłano wiadomość z dalszymi instrukcjami do resetowania hasła");
            rd.Add("continueAsGuest", "Kontynuuj jako gość");
            rd.Add("deliveryCost", "Koszt dostawy");
            rd.Add("addAddress", "Dodaj adres");
            rd.Add("editAddress", "Edytuj adres");
            rd.Add("editedAddress", "Edytowano adres");
            rd.Add("deletedAddress", "Adres został usunięty");
            rd.Add("suggestions", "Sugestie");
            rd.Add("recentlySearched", "Ostatnio wyszukiwane");
            rd.Add("userUpdated", "Dane użytkownika zostały zaktualizowane");
            rd.Add("filter", "Filtruj");
            rd.Add("filters", "Filtry");
            rd.Add("onlyWithDelivery", "Tylko z opcją dostawy");
            rd.Add("deliveryAndPayment", "Dostawa i płatności");
            rd.Add("codeQrScanned", "Zeskanowano kod QR!");
            rd.Add("commands", "Polecenia");
            rd.Add("addresses", "Adresy");
            rd.Add("account", "Konto");
            rd.Add("deliveryAddresses", "Adresy dostaw");
            rd.Add("products", "Produkty");
            rd.Add("cannotUseDeliveryAddress", "W koszyku znajduje się danie, które nie może być dostarczone na dowóz!");
            rd.Add("statusOfOrder", "Status zamówienia");
            rd.Add("dateOfOrder", "Data zamówienia");
            rd.Add("someoneRecommendedApp", "Ktoś polecił Ci aplikację? Zeskanuj kod QR użytkownika");
            rd.Add("beforeRegistration", "Przed dokonaniem rejestracji zapoznaj się z");
            rd.Add("serviceCharge", "Room service");
            rd.Add("loginForDelivery", "Zaloguj się aby skorzystać z opcji dostawy");
            rd.Add("closed", "Zamknięte");
            rd.Add("reservationDate", "Data rezerwacji");
            rd.Add("hour", "Godzina");
            rd.Add("restaurantClosed", "Restauracja jest obecnie zamknięta");
            rd.Add("tableReservation", "Rezerwacja stolika");
            rd.Add("makeReservation", "Zarezerwuj");
            rd.Add("needSelectTable", "Proszę wybrać stolik do rezerwacji");
            rd.Add("chairForChild", "Krzesełko dla dziecka");
            rd.Add("peopleCount", "Dla ilu osób");
            rd.Add("reservationSent", "Rezerwacja w trakcie realizacji");
            rd.Add("copied", "Skopiowano!");
            rd.Add("shareQrCode", "Udostępnij kod QR do zeskanowania podczas rejestracji");
            rd.Add("recommendApplication", "Poleć aplikację swoim znajomym, aby zgarnąć punkty, które wykorzystasz na zakupy w restauracjach!");
            rd.Add("orSendLink", "lub wyślij poniższy link znajomemu:");
            rd.Add("firstName", "Imię");
            rd.Add("yourWallet", "Twój portfel");
            rd.Add("points", "pkt.");
            rd.Add("annotations", "Uwagi");
            rd.Add("chooseAddress", "Wybierz adres");
            rd.Add("noAddresses", "Brak adresów");
            rd.Add("openMaps", "Otwórz mapy");
            rd.Add("minimalShort", "Min.");
            rd.Add("forFree", "GRATIS*");
            rd.Add("packageCost", "Koszt opakowania");
            rd.Add("noDelivery", "Brak opcji dostawy");
            rd.Add("contact", "Kontakt");
            rd.Add("seeMore", "Pokaż więcej");
            rd.Add("seeLess", "Pokaż mniej");
            rd.Add("useAvailablePoints", "Wykorzystaj punkty, aby obniżyć rachunek");
            rd.Add("discount", "Rabat");
            rd.Add("welcome", "Witaj");
            rd.Add("welcomeGuest", "Witaj Gość!");
            rd.Add("logout", "Wyloguj");
            rd.Add("loginOrRegister", "Zaloguj się lub załóż darmowe konto");
            rd.Add("logoutSuccessful", "Wylogowano pomyślnie!");
            rd.Add("collectPointsInApp", "Zbieraj punkty w aplikacji E-Waiter!");
            rd.Add("benefitsZone", "Strefa korzyści");
            rd.Add("userPoints", "Punkty");
            rd.Add("awards", "Nagrody");
            rd.Add("enterVoucher", "wprowadź voucher");
            rd.Add("useVoucher", "Wykorzystaj voucher");
            rd.Add("promoCodeText", "Otrzymałeś kod promocyjny? Wprowadź go poniżej:");
            rd.Add("aboutAwardsInfo", "Nagrody dostępne już wkrótce. Sprawdź proszę tę zakładkę za jakiś czas.");
            rd.Add("pointsInfo", "Za zrealizowane zamówienia otrzymasz punkty, które możesz wykorzystać do uzyskania zniżki w kolejnych zamówieniach. Możesz je także wykorzystać do realizacji nagród specjalnych u naszych partnerów.");
            rd.Add("loginToShort", "Podany login jest zbyt krótki");
        }

        /// <summary>
        /// Writes each server-supplied key into the application resources, one at a time. Example:
        /// a response of two items, "add" and a key absent from the defaults, replaces the default
        /// "add" text and adds the new key, while all other defaults stay. A null response leaves
        /// the dictionary unchanged. An item whose assignment throws is skipped without stopping
        /// the rest.
        /// </summary>
        public async Task LoadTranslationsAsync()
        {
            var response = await BaseViewModel.HttpConnection.GetTranslationCollectionAsync();
            if (response != null)
            {
                foreach (var item in response)
                {
                    try
                    {
                        Current.Resources[item.Key] = item.Value;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Results fall into three cases. A non-empty ErrorMessage shows that message. A token
        /// together with a user signs the guest in. Anything else, including a null response, shows
        /// the generic alert.
        /// </summary>
        public async Task GuestLogin()
        {
            // Sends the login saved by the previous successful guest login, or null when none was
            // saved, so that the server can return the same guest account.
            var lastGuestLogin = Preferences.Get("GuestLogin", null);
            var response = await BaseViewModel.HttpConnection.PostLoginAsGuestAsync(new PostAuthGuestRequest
            {
                Login = lastGuestLogin
            });

            if (!string.IsNullOrEmpty(response?.ErrorMessage))
            {
                // The server's own message becomes the alert body, with the title and button texts
                // taken from the resources.
                await Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), response?.ErrorMessage, ShellNavigationViewModel.GetResource("ok"));
            }
            else
            {
               // Both the token and the user are required; a response with only one of them counts
               // as a failure.
               if(!string.IsNullOrWhiteSpace(response?.AccessToken) && response?.User != null)
                {
                    var shell = Shell.Current as AppShell;
                    // A fresh guest sees the generic welcome text and visible sign-in buttons.
                    shell.ViewModel.WelcomeHeaderText = ShellNavigationViewModel.GetResource("welcome") ?? "";
                    shell.ViewModel.AreButtonsVisible = true;

                    // Clearing the stored users first keeps an earlier record from remaining next
                    // to the new guest, which GetCurrentUser in OnStart then reads on the next
                    // launch.
                    DatabaseHelper.DeleteAllUsers();
                    // The Id is read through .Value, so a user without an id throws here, before
                    // the token or preference is saved. The local Login takes the response's
                    // Email, while the preference below keeps the response's Login field.
                    DatabaseHelper.AddUser(new Models.SQLite.User
                    {
                        UserId = response.User.Id.Value,
                        Login = response.User.Email,
                        Password = null,
                        IsGuest = true
                    });

                    // From here on, requests through the shared connection carry the guest's
                    // token, the same way OnStart sets it for a stored user.
                    BaseViewModel.HttpConnection.SetAuthorizationToken(response.AccessToken);
                    // Written last, after the user is stored and the token is set, so a later
                    // launch without a usable stored token asks the server for this same guest
                    // login.
                    Preferences.Set("GuestLogin", response.User.Login);
                }
               else
                {
                    // Also reached when the response itself is null, since the null-conditional
                    // checks above then find no token.
                    await Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
                }
            }
        }
    }
}
