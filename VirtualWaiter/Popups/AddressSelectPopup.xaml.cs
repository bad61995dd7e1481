
/*
 * Shows a popup listing addresses that the user can dismiss or confirm. The caller fills the list
 * through Init and subscribes to Confirmed. The back button, cancel and confirm handlers share
 * IsBusy, so a tap is ignored while another action is running.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Models;
using System.Collections.Generic;

namespace VirtualWaiter.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressSelectPopup
    {
        public AddressSelectPopup()
        {
            InitializeComponent();
        }

        public event EventHandler<EventArgs> Confirmed;

        /// <summary>
        /// Appends each address to viewModel.Items without clearing it first, so calling Init twice
        /// shows duplicates.
        /// </summary>
        public void Init(List<AddressModel> addresses)
        {
            addresses.ForEach(a =>
            {
                viewModel.Items.Add(a);
            });
        }

        /// <summary>
        /// Returns true in every case, so the back press always counts as handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsBusy)
            {
                return true;
            }
            IsBusy = true;
            try
            {
                PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }

            return true;
        }

        private async void OnCancelTapped(object sender, EventArgs e)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnConfirmTapped(object sender, EventArgs e)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                // Handlers run synchronously and receive null event args; an exception from any
                // handler shows the localized error alert. This method does not pop the popup
                // itself.
                this.Confirmed?.Invoke(this, null);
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
