/*
 * Base for the app's page view models: it holds bindable flags and texts for the shell flyout,
 * plus three commands that navigate by route, open a configured link in the browser, and reset the
 * welcome header. Each command checks IsBusy first and returns at once if it is set, then sets it
 * and clears it in finally, so a second tap while one runs is dropped. Derived view models use the
 * same IsBusy, so one of their operations in flight also blocks these commands. GetResource
 * supplies the localized texts that every alert in these view models shows.
 */
using System;
using System.Linq;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Services;
using VirtualWaiter.Views;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class ShellNavigationViewModel : BaseViewModel
    {
        readonly protected string missingImage = "no_image.png";
        bool isRestaurantSelected;
        /// <summary>
        /// The four section flags start true and AreButtonsVisible starts false; each property
        /// setter below raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        bool isMenuEnabled = true;
        bool isOffersEnabled = true;
        bool isAboutRestaurantEnabled = true;
        bool isWaiterCallEnabled = true;
        bool areButtonsVisible;
        string welcomeHeaderText;
        string selectedRestaurantName;

        /// <summary>
        /// Static, so it is one value shared by every instance of this class and of its subclasses.
        /// </summary>
        public static bool DoNotRefresh { get; set; }
        public bool IsRestaurantSelected
        {
            get => isRestaurantSelected; set
            {
                isRestaurantSelected = value;
                OnPropertyChanged(nameof(IsRestaurantSelected));
            }
        }
        public bool IsMenuEnabled
        {
            get => isMenuEnabled; set
            {
                isMenuEnabled = value;
                OnPropertyChanged(nameof(IsMenuEnabled));
            }
        }
        public bool IsOffersEnabled
        {
            get => isOffersEnabled; set
            {
                isOffersEnabled = value;
                OnPropertyChanged(nameof(IsOffersEnabled));
            }
        }
        public bool IsAboutRestaurantEnabled
        {
            get => isAboutRestaurantEnabled; set
            {
                isAboutRestaurantEnabled = value;
                OnPropertyChanged(nameof(IsAboutRestaurantEnabled));
            }
        }
        public bool IsWaiterCallEnabled
        {
            get => isWaiterCallEnabled; set
            {
                isWaiterCallEnabled = value;
                OnPropertyChanged(nameof(IsWaiterCallEnabled));
            }
        }
        public bool AreButtonsVisible
        {
            get => areButtonsVisible; set
            {
                areButtonsVisible = value;
                OnPropertyChanged(nameof(AreButtonsVisible));
            }
        }
        public string WelcomeHeaderText
        {
            get => welcomeHeaderText; set
            {
                welcomeHeaderText = value;
                OnPropertyChanged(nameof(WelcomeHeaderText));
            }
        }
        public string SelectedRestaurantName
        {
            get => selectedRestaurantName; set
            {
                selectedRestaurantName = value;
                OnPropertyChanged(nameof(SelectedRestaurantName));
            }
        }
        public ICommand GoToAsyncCommand { get; protected set; }
        public ICommand GoToWebView { get; protected set; }
        public ICommand LogoutUserCommand { get; protected set; }

        public ShellNavigationViewModel()
        {
            GoToAsyncCommand = new Command(p => ExecuteGoToAsyncCommand(p));
            GoToWebView = new Command(p => ExecuteGoToWebViewCommand(p));
            LogoutUserCommand = new Command(p => ExecuteLogoutUserCommand(p));
        }

        /// <summary>
        /// Navigates the shell to the route given by the parameter's text; the flyout is closed
        /// first so it is not left open over the new page.
        /// </summary>
        private async void ExecuteGoToAsyncCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Shell.Current.FlyoutIsPresented = false;
                await Shell.Current.GoToAsync(p.ToString());
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The parameter is used twice: to choose the settings source and as the key of the link
        /// inside the settings entry. Text containing "main_" loads the main settings group and
        /// anything else loads the restaurant group; in each case only the entry whose Key equals
        /// the requested group name is used. If no such entry comes back, nothing opens and no
        /// alert is shown.
        /// </summary>
        private async void ExecuteGoToWebViewCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var link = p.ToString();

                Settings settings = null;

                if (link.Contains("main_"))
                {
                    var result = await HttpConnection.GetMainSettingsAsync("o_aplikacji");
                    settings = result?.Data?.FirstOrDefault(x => x.Key == "o_aplikacji");
                }
                else
                {
                    var result = await HttpConnection.GetSettingsAsync("restauracja");
                    settings = result?.Data?.FirstOrDefault(x => x.Key == "restauracja");
                }

                if (settings != null)
                {
                    // The entry's value for the same key has to be an absolute URI; a failed
                    // lookup or a relative address throws and ends in the generic error alert
                    // below.
                    var uri = new Uri(settings.Dictionary[link]);

                    new WebViewPage(uri.AbsoluteUri);
                    await BrowserService.OpenBrowser(uri.AbsoluteUri);
                }
            }
            catch (System.Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Closes the flyout, puts the welcome text back into the header and shows the buttons
        /// again; nothing here is awaited, so IsBusy is set only for the span of these assignments.
        /// </summary>
        private void ExecuteLogoutUserCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Shell.Current.FlyoutIsPresented = false;
                WelcomeHeaderText = GetResource("welcome") ?? "";
                AreButtonsVisible = true;
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Looks the key up in the application's resources and returns its text. Any failure, such
        /// as a missing key, gives an empty string, so callers never get an exception from here.
        /// </summary>
        public static string GetResource(string key)
        {
            try
            {
                return Xamarin.Forms.Application.Current.Resources[key].ToString();
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }
    }
}
