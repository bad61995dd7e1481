/*
 * Backs the login page. Each bindable property reads and writes a private LoginModel and raises a
 * change notification. The commands and LoadDataAsync share one pattern: ignore the call while
 * IsBusy is set, show a LoaderPopup, call the HTTP service, and in finally close the popup if one
 * is open and clear IsBusy. The registration and reset-password commands first sign in as a guest,
 * sending the guest login saved in Preferences, before pushing their page. The login command
 * validates the fields, stores the user, sets the token, subscribes to notifications and pops the
 * shell to its root, while LoadDataAsync only refreshes translation resources.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Interfaces;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using VirtualWaiter.Popups;
using Xamarin.Essentials;
using SQLite;
using VirtualWaiter.Models.SQLite;

namespace VirtualWaiter.ViewModels
{
    /// <summary>
    /// Viewmodel dla strony logowania
    /// </summary>
    public class LoginViewModel : ShellNavigationViewModel
    {
        #region Properties & Fields
        public string Device
        {
            get { return model.Device; }
            set
            {
                model.Device = value;
                OnPropertyChanged(nameof(Device));
            }
        }
        public string Login
        {
            get { return model.Login; }
            set
            {
                model.Login = value;
                OnPropertyChanged(nameof(Login));
            }
        }
        public string Password
        {
            get { return model.Password; }
            set
            {
                model.Password = value;
                OnPropertyChanged(nameof(Password));
            }
        }
        /// <summary>
        /// Shown after a failed login or guest sign-in, and hidden again when one succeeds.
        /// </summary>
        public bool ErrorIsVisible
        {
            get { return model.ErrorIsVisible; }
            set
            {
                model.ErrorIsVisible = value;
                OnPropertyChanged(nameof(ErrorIsVisible));
            }
        }
        /// <summary>
        /// Set only to true in this class, after the server returns a login error.
        /// </summary>
        public bool ForgetPasswordLabelIsVisible
        {
            get { return model.ForgetPasswordIsVisible; }
            set
            {
                model.ForgetPasswordIsVisible = value;
                OnPropertyChanged(nameof(ForgetPasswordLabelIsVisible));
            }
        }
        public bool PasswordValidationError
        {
            get { return model.PasswordValidationError; }
            set
            {
                model.PasswordValidationError = value;
                OnPropertyChanged(nameof(PasswordValidationError));
            }
        }
        public bool LoginValidationError
        {
            get { return model.LoginValidationError; }
            set
            {
                model.LoginValidationError = value;
                OnPropertyChanged(nameof(LoginValidationError));
            }
        }
        public string ErrorMessage
        {
            get { return model.ErrorMessage; }
            set
            {
                model.ErrorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }
        public ICommand LoginCommand
        {
            get; protected set;
        }
        public ICommand GoToRegistrationCommand
        {
            get; protected set;
        }

        public ICommand GoToResetPasswordCommand
        {
            get; protected set;
        }
        #endregion

        #region Private Fields
        readonly LoginModel model = new LoginModel();
        #endregion

        #region >>> Constructor <<<
        /// <summary>
        /// Tworzenie nowego obiektu typu <see cref="LoginViewModel"/> i ustawienie <see cref="ICommand"/>
        /// </summary>
        public LoginViewModel()
        {
            LoginCommand = new Command((p) => ExecuteLoginCommand(p));
            GoToRegistrationCommand = new Command((p) => ExecuteGoToRegistrationCommand(p));
            GoToResetPasswordCommand = new Command((p) => ExecuteGoToResetPasswordCommand(p));
        }
        #endregion

        #region -- Private helpers --
        /// <summary>
        /// Metoda pobierająca tłumaczenia
        /// </summary>
        public async Task LoadDataAsync()
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // The popup is pushed first and removed in finally, so it closes on success, on
                // failure and on early return alike.
                await PopupNavigation.Instance.PushAsync(new LoaderPopup(), true);

                var response = await HttpConnection.GetTranslationCollectionAsync();
                if (response != null)
                {
                    foreach (var r in response)
                    {
                        try
                        {
                            // Each translation is applied in its own try block, so one bad key
                            // does not stop the others.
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
                // Pops only when the popup stack is not empty, which also covers a failure before
                // the push completed.
                if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync(true);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Metoda przejścia do strony rejestracji
        /// </summary>
        private async void ExecuteGoToRegistrationCommand(object p)
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                await PopupNavigation.Instance.PushAsync(new LoaderPopup(), true);

                // Null on first use; after that it holds the login the server returned for the
                // previous guest sign-in, and that value is sent back in the request.
                var login = Preferences.Get("GuestLogin", null);

                var rq = new PostAuthGuestRequest { Login = login };
                var httpResponse = await HttpConnection.PostLoginAsGuestAsync(rq);
                // The server's message is shown as it is and ends the command; the finally block
                // still closes the popup.
                if (!string.IsNullOrEmpty(httpResponse?.ErrorMessage))
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), httpResponse?.ErrorMessage, GetResource("OK"));
                    return;
                }

                // Both a token and a user are required; otherwise only the inline error is shown.
                if (!string.IsNullOrWhiteSpace(httpResponse?.AccessToken) && httpResponse?.User != null)
                {
                    ErrorIsVisible = false;
                    // Stored users are cleared before the guest is added. The guest's local Login
                    // is the user's e-mail, while the preference stores the server login. Id.Value
                    // throws when the id is null, and that reaches the generic alert.
                    DatabaseHelper.DeleteAllUsers();
                    DatabaseHelper.AddUser(new User
                    {
                        UserId = httpResponse.User.Id.Value,
                        Login = httpResponse.User.Email,
                        Password = null,
                        IsGuest = true
                    });
                    HttpConnection.SetAuthorizationToken(httpResponse.AccessToken);
                    Preferences.Set("GuestLogin", httpResponse.User.Login);
                    await Shell.Current.Navigation.PushAsync(new RegistrationPage());
                }
                else
                {
                    ErrorIsVisible = true;
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync(true);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Metoda przejścia do strony resetowania hasła
        /// </summary>
        private async void ExecuteGoToResetPasswordCommand(object p)
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                await PopupNavigation.Instance.PushAsync(new LoaderPopup(), true);

                var login = Preferences.Get("GuestLogin", null);

                var rq = new PostAuthGuestRequest { Login = login };
                var httpResponse = await HttpConnection.PostLoginAsGuestAsync(rq);

                if (!string.IsNullOrEmpty(httpResponse?.ErrorMessage))
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), httpResponse?.ErrorMessage, GetResource("ok"));
                    return;
                }

                // Unlike registration, stored users are not cleared first. A response missing the
                // token or the user just closes the popup without any message.
                if (!string.IsNullOrWhiteSpace(httpResponse?.AccessToken))
                {
                    if (httpResponse?.User != null)
                    {
                        DatabaseHelper.AddUser(new User
                        {
                            UserId = httpResponse.User.Id.Value,
                            Login = httpResponse.User.Email,
                            Password = null,
                            IsGuest = true
                        });
                        HttpConnection.SetAuthorizationToken(httpResponse.AccessToken);
                        Preferences.Set("GuestLogin", httpResponse.User.Login);
                        await Shell.Current.Navigation.PushAsync(new ResetPasswordPage());
                    }
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync(true);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Metoda logowania do aplikacji
        /// </summary>
        private async void ExecuteLoginCommand(object p)
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // Both flags are recomputed on every attempt, so a corrected field clears its own
                // error. Validation returns before the popup is shown.
                LoginValidationError = string.IsNullOrWhiteSpace(Login);
                PasswordValidationError = string.IsNullOrWhiteSpace(Password);
                if (LoginValidationError || PasswordValidationError) return;

                await PopupNavigation.Instance.PushAsync(new LoaderPopup(), true);

                var rq = new PostLoginRequest { Login = Login, Password = Password };
                // For this request the failure text comes in the Error field, while the guest
                // calls read ErrorMessage.
                var httpResponse = await HttpConnection.PostLoginAsync(rq);

                if (!string.IsNullOrEmpty(httpResponse?.Error))
                {
                    // The server text is shown inline together with the forgotten-password link,
                    // and the user stays on the page.
                    ErrorMessage = httpResponse.Error;
                    ErrorIsVisible = true;
                    ForgetPasswordLabelIsVisible = true;
                    return;
                }

                // A successful login needs both a Locale and an access token; if either is
                // missing, the generic alert is shown.
                if (httpResponse?.Locale != null)
                {
                    if (!string.IsNullOrWhiteSpace(httpResponse?.AccessToken))
                    {
                        ErrorIsVisible = false;
                        // Replaces any stored user, including a guest, with this account. The
                        // password is not kept locally, but the access token is.
                        DatabaseHelper.DeleteAllUsers();

                        DatabaseHelper.AddUser(new User
                        {
                            UserId = httpResponse.User.Id.Value,
                            Login = httpResponse.User.Login,
                            Password = null,
                            IsGuest = false,
                            AccessToken = httpResponse.AccessToken
                        });

                        HttpConnection.SetAuthorizationToken(httpResponse.AccessToken);
                        // Subscribes through the platform implementation of ISubscribe resolved by
                        // DependencyService, keyed by the user id as text; for example, id 42
                        // becomes "42".
                        DependencyService.Get<ISubscribe>().SubscribeToNotifications(httpResponse.User.Id.Value.ToString());

                        // Requires the current shell to be an AppShell; otherwise appShell is null
                        // and the exception reaches the generic alert. The header shows the login
                        // as the user typed it, not the server's value.
                        AppShell appShell = Shell.Current as AppShell;
                        appShell.ViewModel.AreButtonsVisible = false;
                        appShell.ViewModel.WelcomeHeaderText = Login ?? "";

                        // Pops every page above the root of the shell's navigation stack.
                        await Shell.Current.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
                    }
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
                if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync(true);
                IsBusy = false;
            }
        }
        #endregion
    }
}
