/*
 * Menu page that loads its view model on appearing, unless a one-shot flag skips that load, and
 * keeps the cart badge matched to the stored cart. It listens to the static cart event only while
 * shown, and with no API URL set it shows needSelectRestaurantView instead of loading.
 */
using System;
using VirtualWaiter.Helpers;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantMenuPage : ContentPage
    {
        public RestaurantMenuPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed only while shown, so the static event keeps no page alive.
            DatabaseHelper.ShoppingCardChanged += OnShoppingCardChanged;

            if (string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl))
            {
                needSelectRestaurantView.IsVisible = true;
            }
            else
            {
                needSelectRestaurantView.IsVisible = false;
                RefreshBadges();
                // The flag skips one reload and is cleared here, so the next appearance loads
                // again.
                if (ShellNavigationViewModel.DoNotRefresh)
                {
                    ShellNavigationViewModel.DoNotRefresh = false;
                }
                else
                {
                await this.viewModel.LoadAsync();
                }
            } 
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing; without it each reappearance would add
            // another handler.
            DatabaseHelper.ShoppingCardChanged -= OnShoppingCardChanged;
        }

        private void OnShoppingCardChanged(object sender, EventArgs e) => this.RefreshBadges();

        private async void RefreshBadges()
        {
            try
            {
                int currentCount = DatabaseHelper.GetAllUserDishesFromShoppingCard().Count;

                // The badge text is capped, so 150 dishes show "99+" and 7 show "7"; an empty cart
                // hides the badge.
                shoppingCart.BadgeText = currentCount <= 99 ? currentCount.ToString() : "99+";
                shoppingCart.BadgeIsVisible = currentCount > 0;
            }
            catch (Exception)
            {
                // On a failed cart read the badge keeps its old text.
                await Application.Current.MainPage.DisplayAlert("Błąd!", "Coś poszło nie tak...", "OK");
            }
        }
    }
}
