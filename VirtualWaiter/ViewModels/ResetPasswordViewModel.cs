/*
 * Backs a password-reset screen: ResetPasswordCommand checks the bound email, posts a
 * PostResetPasswordRequest through HttpConnection and reports the outcome in an alert. A loader
 * popup covers the attempt and is popped on the validation and response paths before any alert,
 * while IsBusy stops overlapping runs.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Popups;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class ResetPasswordViewModel : ShellNavigationViewModel
    {
        public string Email
        {
            get
            {
                return model.Email;
            }
            set
            {
                model.Email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string EmailValidationError
        {
            get
            {
                return model.EmailValidationError;
            }
            set
            {
                model.EmailValidationError = value;
                OnPropertyChanged(nameof(EmailValidationError));
            }
        }

        private readonly ResetPasswordModel model = new ResetPasswordModel();
        public ICommand ResetPasswordCommand { get; protected set; }

        public ResetPasswordViewModel()
        {
            ResetPasswordCommand = new Command((p) => ExecuteResetPasswordCommand(p));
        }

        private async void ExecuteResetPasswordCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // The loader is pushed before validation, so the invalid-email branch has to pop
                // it itself.
                await PopupNavigation.Instance.PushAsync(new LoaderPopup());

                EmailValidationError = string.Empty;
                if (!RegexHelper.ValidEmailAddress(Email))
                {
                    EmailValidationError = GetResource("invalidEmail");
                    await PopupNavigation.Instance.PopAsync();
                    return;
                }

                PostResetPasswordRequest request = new PostResetPasswordRequest() { Email = Email };
                PostResetPasswordResponse result = await HttpConnection.PostResetPasswordAsync(request);

                // Popped before any alert is shown; an exception from the request skips this pop.
                await PopupNavigation.Instance.PopAsync();

                // Error wins over Data; a null result, or one with both values empty, falls
                // through to the generic alert at the end.
                if (!string.IsNullOrEmpty(result?.Error))
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), result.Error, GetResource("ok"));
                    return;
                }

                if (!string.IsNullOrEmpty(result?.Data))
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("success"), GetResource("mailSent"), GetResource("ok"));
                    return;
                }

                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, and finally still clears IsBusy.
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
