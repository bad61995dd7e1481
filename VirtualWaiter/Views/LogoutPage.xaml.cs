/*
 * Logs the user out by logging in as a guest on the server, then replacing the locally stored user
 * with that guest. Tapping the button resets the shell header and sends the saved guest login. On
 * success it unsubscribes the old user's notifications, stores the guest, switches the HTTP token
 * and saves the guest login for reuse. It then pops two pages. Any server error, incomplete
 * response or exception ends in an alert instead.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VirtualWaiter.Models.SQLite;
using VirtualWaiter.Helpers;
using VirtualWaiter.Interfaces;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Models.QuickType;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogoutPage : ContentPage
    {
        public LogoutPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        async void OnBackToMenuButtonClicked(object sender, EventArgs e)
        {
            await ClearCurrentUserAndLoginGuest();
        }

        async Task ClearCurrentUserAndLoginGuest()
        {
            try
            {
                var shell = Shell.Current as AppShell;
                // The shell buttons and header are changed before the request, so they stay
                // changed even when the guest login fails.
                shell.ViewModel.AreButtonsVisible = true;
                shell.ViewModel.WelcomeHeaderText = ShellNavigationViewModel.GetResource("welcome") + "!";

                // Null until a guest login has been saved; the Set below stores it so later logouts
                // reuse the same guest login.
                var login = Preferences.Get("GuestLogin", null);
                var data = new PostAuthGuestRequest { Login = login };
                var response = await BaseViewModel.HttpConnection.PostLoginAsGuestAsync(data);

                // A server-reported error message stops here, before any local user data is
                // touched.
                if (!string.IsNullOrEmpty(response?.ErrorMessage))
                {
                    await Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), response?.ErrorMessage, ShellNavigationViewModel.GetResource("ok"));
                    return;
                }
                // Both a token and a user object are required; a response missing either falls
                // through to the generic alert below.
                if (!string.IsNullOrWhiteSpace(response?.AccessToken) && response?.User != null)
                {
                    var user = DatabaseHelper.GetCurrentUser();
                    // This unsubscribes under the previous user's id, so it must run before that
                    // user is deleted.
                    DependencyService.Get<ISubscribe>().UnsubscribeFromNotifications(user.UserId.ToString());
                    DatabaseHelper.DeleteAllUsers();
                    DatabaseHelper.AddUser(new User
                    {
                        UserId = response.User.Id.Value,
                        Login = response.User.Email,
                        Password = null,
                        IsGuest = true
                    });

                    // Later requests through the shared connection then carry the guest token.
                    BaseViewModel.HttpConnection.SetAuthorizationToken(response.AccessToken);
                    Preferences.Set("GuestLogin", response.User.Login);
                    // Two pops leave this page and the page beneath it.
                    await Shell.Current.Navigation.PopAsync();
                    await Shell.Current.Navigation.PopAsync();
                    return;
                }
                await Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }
            finally
            {
                // Runs on every path, including the early returns and the caught exception.
                IsBusy = false;
            }
        }
    }
}
