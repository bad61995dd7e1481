/*
 * Shows the offer page and loads its view model whenever it appears, unless no restaurant API is
 * set or a one-shot skip flag is raised. While visible it listens for shopping-cart changes and
 * recounts the cart; the subscription is added on appearing and removed on disappearing.
 */
using System;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VirtualWaiter.Helpers;
using System.Linq;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferPage : ContentPage
    {
        public OfferPage()
        {
            InitializeComponent();
        }        

        protected override async void OnAppearing()
        {
            base.OnAppearing();      

            // Subscribed only while shown, so the static event keeps no page alive.
            DatabaseHelper.ShoppingCardChanged += OnShoppingCardChanged;
            
            // A null or empty URL means no restaurant is chosen, so only the prompt view shows and
            // no cart read or load runs.
            if(string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl))
            {
                needSelectRestaurantView.IsVisible = true;
            }
            else
            {
                needSelectRestaurantView.IsVisible = false;

                RefreshBadges();

                // The flag skips exactly one reload and is cleared here, so the next appearance
                // calls LoadAsync again.
                if (ShellNavigationViewModel.DoNotRefresh == true)
                {
                    ShellNavigationViewModel.DoNotRefresh = false;
                }
                else
                {
                    await viewModel.LoadAsync();
                }                
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Must mirror the += in OnAppearing; each appearance adds a handler, so missing this
            // would stack duplicate handlers.
            DatabaseHelper.ShoppingCardChanged -= OnShoppingCardChanged;
        }

        private void OnShoppingCardChanged(object sender, EventArgs e) => RefreshBadges();

         private void RefreshBadges()
         {
            int count = DatabaseHelper.GetAllUserDishesFromShoppingCard().Count();     
         }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Returns to the previous page on the navigation stack; the task is not awaited.
            Navigation.PopAsync();
        }
    }
}
