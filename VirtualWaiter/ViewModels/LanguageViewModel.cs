/*
 * Backs the language selection page. LoadAsync fills Items from the server's list of language
 * codes, builds each flag image URL and ticks the entry that matches the saved "Language"
 * preference, which defaults to "PL". ChangeLanguageCommand moves the tick to the chosen entry,
 * saves its code, raises LanguageChanged and then overwrites application resources with freshly
 * fetched translations. Both share the IsBusy flag, so overlapping calls return at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    /// <summary>
    /// ViewModel dla strony zmiany języka
    /// </summary>
    public class LanguageViewModel : ShellNavigationViewModel
    {
        #region Properties
        public ICommand ChangeLanguageCommand { get; protected set; }

        public ObservableCollection<LanguageModel> Items { get; set; } = new ObservableCollection<LanguageModel>();
        #endregion

        #region Events
        /// <summary>
        /// Event informujący o zmianie języka
        /// </summary>
        public event EventHandler<EventArgs> LanguageChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// Tworzenie obiektu typu <see cref="LanguageViewModel"/> i ustawienie <see cref="ICommand"/>
        /// </summary>
        public LanguageViewModel()
        {
            ChangeLanguageCommand = new Command((p) => ExecuteChangeLanguageCommand(p));
        }
        #endregion

        #region Private helpers
        /// <summary>
        /// Metoda zmieniająca język i pobierająca tłumaczenia
        /// </summary>
        private async void ExecuteChangeLanguageCommand(object p)
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // The command parameter must be a LanguageModel; anything else leaves language
                // null, and the resulting exception ends in the generic alert.
                var language = p as LanguageModel;
                var lang = language.ShortName;

                // SingleOrDefault throws when two items share a code, which also ends in the
                // alert. With no match, the ticks and the preference stay unchanged, but
                // translations are still fetched.
                var item = Items.SingleOrDefault(x => x.ShortName == lang);
                if (item != null)
                {
                    foreach (var i in Items)
                        i.IsChecked = false;

                    item.IsChecked = true;
                    Preferences.Set("Language", lang);

                    // Subscribers receive null instead of an EventArgs instance.
                    LanguageChanged?.Invoke(this, null);
                }

                var response = await HttpConnection.GetTranslationCollectionAsync();
                if (response != null)
                {
                    foreach (var r in response)
                    {
                        try
                        {
                            // Each key is written in its own try block, so one failing entry does
                            // not stop the rest.
                            Application.Current.Resources[r.Key] = r.Value;
                        }
                        catch (Exception)
                        {
                        }
                    }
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
        /// Metoda pobierająca dane
        /// </summary>
        public async Task LoadAsync()
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                var items = await HttpConnection.GetLanguagesListAsync();
                // The list is cleared only after the request returns, so a failed request leaves
                // the previous items in place.
                Items.Clear();
                var selectedLang = Preferences.Get("Language", "PL");
                foreach (var lang in items)
                {
                    var url = $"{HttpConnection.MainApiUrl}{"/images/flags/"}{lang}.png";
                    // The comparison is case-insensitive. For example, server code "en" with saved
                    // "EN" gives ShortName "EN", ticked, with a URL ending "/images/flags/en.png"
                    // in the server's casing.
                    var check = lang.ToUpper() == selectedLang.ToUpper();
                    Items.Add(new LanguageModel { ShortName = lang.ToUpper(), Url = url, IsChecked = check });
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("cannotLoadData"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
