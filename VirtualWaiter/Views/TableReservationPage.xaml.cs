/*
 * Each time the page appears, it shows one of two notice views, or hides both and has the view
 * model load its data.
 */
using System;
using VirtualWaiter.Helpers;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableReservationPage : ContentPage
    {
        public TableReservationPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // A missing current user counts as not a guest and falls through to the restaurant
            // check.
            var isUserGuest = DatabaseHelper.GetCurrentUser()?.IsGuest ?? false;

            // The guest check comes first, so a guest without an API URL sees only the login
            // notice.
            if (isUserGuest)
            {
                needUserLoggedView.IsVisible = true;
                needSelectRestaurantView.IsVisible = false;
            }
            else if (string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl))
            {
                needSelectRestaurantView.IsVisible = true;
                needUserLoggedView.IsVisible = false;
            }
            else
            {
                needUserLoggedView.IsVisible = false;
                needSelectRestaurantView.IsVisible = false;
                // Loading repeats on every appearance.
                await viewModel.LoadAsync();
            }
        }
    }
}
