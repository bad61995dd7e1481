/*
 * Shows a popup listing additions and lets the user confirm or cancel. Init copies the supplied
 * models into viewModel.Items, which Additions exposes. Confirmed is raised on confirm, and cancel
 * pops the popup. Both tap handlers use IsBusy to ignore repeat taps while one is running.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VirtualWaiter.Models;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionsSelectPopup : PopupPage
    {
        public ObservableCollection<AdditionModel> Additions
        {
            // Returns the live collection rather than a copy, so changes made through it alter
            // viewModel.Items.
            get { return viewModel.Items; }
        }

        public AdditionsSelectPopup()
        {
            InitializeComponent();
        }

        public event EventHandler<EventArgs> Confirmed;

        /// <summary>
        /// Appends without clearing, so calling Init twice duplicates entries; a null list throws.
        /// </summary>
        public void Init(List<AdditionModel> additions)
        {
            foreach(var m in additions)
            {
                viewModel.Items.Add(m);
            }
        }

        async void OnCancelTapped(object sender, EventArgs e)
        {
            // A second tap while PopAsync is still awaited returns at once; finally always clears
            // the flag, even after a failure.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                // Any error from popping is swallowed, so a failed pop leaves the popup open
                // without a message.
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception) { }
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
                // Raised with null args, not EventArgs.Empty; handlers must not read e. An exception
                // from a handler is shown as an error, and the popup is not popped here, so a
                // handler must close it.
                Confirmed?.Invoke(this, null);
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
