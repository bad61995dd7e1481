/*
 * Shows a points page that, each time it appears, either shows a login prompt for guest users or
 * hides it and loads the view model's data.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VirtualWaiter.Helpers;
using VirtualWaiter.ViewModels;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPointsPage : ContentPage
    {
        public UserPointsPage()
        {
            InitializeComponent();

            voucherEntry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
        }

        protected async  override void OnAppearing()
        {
            base.OnAppearing();

            // A null current user makes this false, so it is treated as signed in and the data
            // loads.
            if (DatabaseHelper.GetCurrentUser()?.IsGuest ?? false)
            {
                needUserLoggedView.IsVisible = true;
            }
            else
            {
                needUserLoggedView.IsVisible = false;
                await viewModel.LoadAsync();
            }
        }
    }
}
