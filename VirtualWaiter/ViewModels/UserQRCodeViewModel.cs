/*
 * Builds the current user's QR code text and registration link in the constructor and lets the
 * user copy the link to the clipboard. The QR text is the JSON of a UserQrCodeModel holding a
 * fixed system name and the user id. The link is the API's register path with the same id
 * appended. Both are computed once, when the view model is created.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class UserQRCodeViewModel : ShellNavigationViewModel
    {
        public UserQRCodeViewModel()
        {
            CopyCommand = new Command((p) => ExecuteCopyCommand(p));
            // The model is the QR code's JSON, which the registration scanner reads.
            this.model.SystemName = "ewaiter";
            this.model.Id = DatabaseHelper.GetCurrentUser().UserId;
            // For example, a user id of 42 gives "{MainApiUrl}/register/42". baseUrl is a field
            // initializer, so it is already set when this constructor body runs.
            this.RegistrationUrl = $"{this.baseUrl}{DatabaseHelper.GetCurrentUser().UserId}";
            this.TextForQRCode = this.model.ToJson();

        }

        private readonly UserQrCodeModel model = new UserQrCodeModel();
        private readonly string baseUrl = $"{HttpConnection.MainApiUrl}/register/";

        private string textForQRCode;
        public string TextForQRCode
        {
            get => this.textForQRCode;
            set
            {
                this.textForQRCode = value;
                OnPropertyChanged("TextForQRCode");
            }
        }
        private string registrationUrl;
        public string RegistrationUrl
        {
            get => this.registrationUrl;
            set
            {
                this.registrationUrl = value;
                OnPropertyChanged("RegistrationUrl");
            }
        }

        public ICommand CopyCommand { get; protected set; }

        private async void ExecuteCopyCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Copies RegistrationUrl, not the QR JSON, and then shows a 1500 ms snackbar with
                // the copied message.
                await Clipboard.SetTextAsync(this.RegistrationUrl);
                
                // Mini-okienko informujące o skopiowaniu linku.
                SnackbarPopup snackbarPopup = new SnackbarPopup
                {
                    Duration = 1500
                };
                snackbarPopup.MessageLabel.Text = GetResource("copied");
                await PopupNavigation.Instance.PushAsync(snackbarPopup);

                // Keeps IsBusy set for another 500 ms after the popup is pushed, so taps in that
                // time return at the guard.
                await Task.Delay(500);
             
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
