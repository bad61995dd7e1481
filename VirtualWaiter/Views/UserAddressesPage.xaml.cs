/*
 * Code-behind for a page that, each time it appears, either shows a login-required view for guest
 * users or loads the user's addresses, and passes tapped list items to the view model's detail
 * command.
 */
using System;
using VirtualWaiter.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAddressesPage : ContentPage
    {
        public UserAddressesPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // When there is no current user, the check yields false, so the login view is hidden
            // and addresses still load.
            if (DatabaseHelper.GetCurrentUser()?.IsGuest ?? false)
            {
                needUserLoggedView.IsVisible = true;
            }
            else
            {
                needUserLoggedView.IsVisible = false;
                await viewModel.LoadUserAddresses();
            }
        }

        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            viewModel.GoToDetailCommand.Execute(e.Item);
        }
    }
}
