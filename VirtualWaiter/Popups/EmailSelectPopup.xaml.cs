/*
 * Shows a popup that asks for an email address and either closes it on cancel or, on confirm,
 * checks the address with RegexHelper, stores it in Email, raises Confirmed and then pops itself.
 * Both tap handlers share IsBusy as a guard, so taps that arrive while one is still awaiting are
 * ignored.
 */
using Rg.Plugins.Popup.Pages;

using System;

using VirtualWaiter.Helpers;
using VirtualWaiter.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailSelectPopup : PopupPage
    {
        public event EventHandler<EventArgs> Confirmed;

        public string Email { get; set; }

        public long BillId { get; set; }

        public EmailSelectPopup()
        {
            InitializeComponent();
        }


        async void OnCancelTapped(object sender, EventArgs e)
        {
            // Without this guard, a fast double tap could call PopAsync twice.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            catch(Exception)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        async void OnConfirmTapped(object sender, EventArgs e)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // Clearing the error first means a message left by an earlier bad attempt
                // disappears once the input is valid.
                emailErrorLabel.IsVisible = false;

                if (RegexHelper.ValidEmailAddress(emailEntry.Text) == false)
                {
                    emailErrorLabel.IsVisible = true;
                    // This return still runs the finally block, so IsBusy resets and the user can
                    // retry.
                    return;
                }

                Email = emailEntry.Text;

                // Handlers run before the pop, while Email already holds the checked address.
                Confirmed?.Invoke(this, null);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
