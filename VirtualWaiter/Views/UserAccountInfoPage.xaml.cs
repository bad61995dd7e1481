/*
 * Each time the page appears, a notice view is shown for guest users; for other users it is hidden
 * and the view model loads their account data.
 */
using System;
using VirtualWaiter.Helpers;
using Xamarin.Forms;
namespace VirtualWaiter.Views
{
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class UserAccountInfoPage : ContentPage
    {
        public UserAccountInfoPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A null current user counts as not a guest here and takes the loading path.
            if(DatabaseHelper.GetCurrentUser()?.IsGuest ?? false)
            {
                needUserLoggedView.IsVisible = true;
            }
            else
            {
                needUserLoggedView.IsVisible = false;
                await viewModel.LoadUserData();
            }
        }
    }
}
