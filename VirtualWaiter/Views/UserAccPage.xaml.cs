using System;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAccPage : ContentPage
    {
        public UserAccPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the page is shown, so the login prompt and loaded data follow the current
        /// user.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var user = DatabaseHelper.GetCurrentUser();
            // A null user yields false, so it takes the logged-in branch and loads data.
            if (user?.IsGuest ?? false)
            {
                needUserLoggedView.IsVisible = true;
            }
            else
            {
                needUserLoggedView.IsVisible = false;
                // User data is awaited before addresses, so the two loads run in sequence.
                await this.viewModel.LoadUserData();
                await this.viewModel.LoadUserAddresses();
            }
        }
        void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Passes the tapped item itself as the command parameter.
            this.viewModel.GoToDetailCommand.Execute(e.Item);
        }
    }
}
