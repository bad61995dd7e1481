/*
 * Backs the restaurant info page. Each bindable property reads and writes a private InfoModel, and
 * most of them raise a change notification. LoadAsync fetches the "restauracja" settings group and
 * copies its dictionary values into those properties. It also pulls phone numbers and e-mail
 * addresses out of the contact text and builds the map model from the parsed coordinates.
 * GoToMapsCommand later reads the same Latitude, Longitude and Header to open the device map app,
 * and both paths share the IsBusy flag, so a call made while the other runs returns at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    /// <summary>
    /// ViewModel dla strony Info
    /// </summary>
    public class InfoViewModel : ShellNavigationViewModel
    {
        #region Properties & Fields
        /// <summary>
        /// Set only at the end of a successful LoadAsync, so it stays null until then; each load
        /// replaces it with a new object.
        /// </summary>
        public MapModel map { get; set; }
        public string OpeningHours
        {
            get { return model.OpeningHours; }
            set
            {
                model.OpeningHours = value;
                OnPropertyChanged(nameof(OpeningHours));
            }
        }

        public string DeliveryCost
        {
            get { return model.DeliveryCost; }
            set
            {
                model.DeliveryCost = value;
                OnPropertyChanged(nameof(DeliveryCost));
            }
        }

        public string LegalInformation
        {
            get { return model.LegalInformation; }
            set
            {
                model.LegalInformation = value;
                OnPropertyChanged(nameof(LegalInformation));
            }
        }

        public string Header
        {
            get { return model.Header; }
            set
            {
                model.Header = value;
                OnPropertyChanged(nameof(Header));
            }
        }

        /// <summary>
        /// Unlike the neighbouring properties, Latitude and Longitude raise no change notification;
        /// they are kept as text and parsed only when the map is built or opened.
        /// </summary>
        public string Latitude
        {
            get { return model.Latitude; }
            set
            {
                model.Latitude = value;
            }
        }

        public string Longitude
        {
            get { return model.Longitude; }
            set
            {
                model.Longitude = value;
            }
        }

        public string Contact
        {
            get { return model.Contact; }
            set
            {
                model.Contact = value;
                OnPropertyChanged(nameof(Contact));
            }
        }

        public string ImageSource
        {
            get { return model.ImageSource; }
            set
            {
                model.ImageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }
        public ICommand GoToMapsCommand { get; }
        #endregion

        #region Private Fields
        /// <summary>
        /// Readonly, so the view model keeps one InfoModel instance for its whole life and each
        /// load overwrites its fields.
        /// </summary>
        readonly InfoModel model = new InfoModel();

        public System.Collections.ObjectModel.ObservableCollection<string> PhoneNumbers
        {
            get { return model.PhoneNumbers; }
            set
            {
                model.PhoneNumbers = value;
                OnPropertyChanged(nameof(PhoneNumbers));
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<string> Emails
        {
            get { return model.Emails; }
            set
            {
                model.Emails = value;
                OnPropertyChanged(nameof(Emails));
            }
        }
        #endregion

        #region >>> Constructor <<<
        /// <summary>
        /// Tworzenie obiektu typu <see cref="InfoViewModel"/> i ustawienie <see cref="ICommand"/>
        /// </summary>
        public InfoViewModel()
        {
            GoToMapsCommand = new Command((p) => ExecuteGoToMapsCommand(p));

        }

        public string GetResourceByKey(string key)
        {
            return GetResource(key);
        }
        #endregion

        #region -- Private helpers --
        /// <summary>
        /// Metoda otwierająca lokalizację restauracji w aplikacji map
        /// </summary>
        private async void ExecuteGoToMapsCommand(object p)
        {
            // Re-entry guard: a second tap during a map launch or a load is ignored, and the
            // finally block clears the flag on every exit.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // Both coordinates must parse with the invariant culture, so a dot is the decimal
                // separator whatever the device locale; for example "52.2297" gives 52.2297. An
                // empty string from a missing setting fails to parse and falls to the alert
                // branch.
                if (double.TryParse(Latitude, NumberStyles.Any, CultureInfo.InvariantCulture, out double lat) && double.TryParse(Longitude, NumberStyles.Any, CultureInfo.InvariantCulture, out double lng))
                {
                    // NavigationMode.None opens the location labelled with Header instead of
                    // starting turn-by-turn directions.
                    await Map.OpenAsync(lat, lng, new MapLaunchOptions { Name = Header, NavigationMode = NavigationMode.None });
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Metoda pobierająca ustawienia restauracji
        /// </summary>
        public async System.Threading.Tasks.Task LoadAsync()
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // Any exception here, including a null response whose Data cannot be read, is
                // caught below and shown as the generic alert.
                var settings = (await HttpConnection.GetSettingsAsync("restauracja")).Data;
                var restaurantSettings = settings.FirstOrDefault(x => x.Key == "restauracja");
                // Without a "restauracja" entry the method returns before touching any property,
                // so previously shown values remain.
                if (restaurantSettings == null)
                {
                    return;
                }

                ImageSource = App.SelectedRestaurantImage;
                Header = restaurantSettings.Dictionary.GetValueOrDefault("naglowek", "");
                OpeningHours = restaurantSettings.Dictionary.GetValueOrDefault("godziny_otwarcia", "");
                DeliveryCost = restaurantSettings.Dictionary.GetValueOrDefault("koszt_dostawy", "");
                LegalInformation = restaurantSettings.Dictionary.GetValueOrDefault("informacje_prawne", "");
                Latitude = restaurantSettings.Dictionary.GetValueOrDefault("lokalizacja_lat", "");
                Longitude = restaurantSettings.Dictionary.GetValueOrDefault("lokalizacja_lng", "");
             

                // Line breaks become single spaces, so both patterns scan a single line. Contact
                // itself is set later from the raw value, with its breaks intact.
                var kontakt = Regex.Replace(restaurantSettings.Dictionary.GetValueOrDefault("kontakt", ""), @"\r\n", " ");
                // A match is an optional 48 prefix (written +48, 0048 or (48)) followed by three
                // groups of three digits, each separated by an optional space or hyphen. "+48 600
                // 100 200" and "600-100-200" both match whole. Because a separator may come before
                // the first group, a match can start with the space in front of the digits.
                var telephoneNumbers = Regex.Matches(kontakt, @"(\(?(\+|00)?48\)?)?[ -]?\d{3}[ -]?\d{3}[ -]?\d{3}").Cast<Match>().Select(m => m.Groups[0].Value).ToList();
                // A fresh collection is assigned before it is filled, so bindings get the new
                // instance through the setter and then each Add as a collection change.
                PhoneNumbers = new System.Collections.ObjectModel.ObservableCollection<string>();
                foreach (var tele in telephoneNumbers)
                    PhoneNumbers.Add(tele);

                var emails = Regex.Matches(kontakt, @"[A-Za-z0-9_\-\+\.]+@[A-Za-z0-9\-]+\.([A-Za-z]{2,3})(?:\.[a-z]{2})?").Cast<Match>().Select(m => m.Groups[0].Value).ToList();
                Emails = new System.Collections.ObjectModel.ObservableCollection<string>();
                foreach (var email in emails)
                    Emails.Add(email);

                Contact = restaurantSettings.Dictionary.GetValueOrDefault("kontakt", "");

                // TryParse leaves zero on failure, so a missing or unparsable coordinate puts that
                // axis of the map position at 0.
                double lat = 0;
                double lng = 0;
                try
                {
                    double.TryParse(Latitude, NumberStyles.Any, CultureInfo.InvariantCulture, out lat);
                    double.TryParse(Longitude, NumberStyles.Any, CultureInfo.InvariantCulture, out lng);
                }
                catch (Exception)
                {
                }

                // LegalInformation is used as the pin address and Header as its label.
                map = new MapModel()
                {
                    position = new Xamarin.Forms.Maps.Position(lat, lng),
                    address = LegalInformation,
                    label = Header
                };
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
