/*
 * Sets up the app's Shell: named routes are registered so pages can be reached with GoToAsync, and
 * the hardware back button is redirected between the restaurant list and the menu. A tap handler
 * opens the user account page from the flyout.
 */
using System;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Views;
using Xamarin.Forms;

namespace VirtualWaiter
{
    public partial class AppShell : Shell
    {
        public ShellNavigationViewModel ViewModel => this.viewModel;

        public AppShell()
        {
            InitializeComponent();
            // Routes are registered in the constructor so each name resolves before any navigation
            // by name happens.
            RegisterRoutes();
        }

        private void RegisterRoutes()
        {
            Routing.RegisterRoute("loginPanel", typeof(LoginPage));
            Routing.RegisterRoute("registration", typeof(RegistrationPage));

            Routing.RegisterRoute("shoppingCard", typeof(ShoppingCardPage));

            Routing.RegisterRoute("orders", typeof(OrdersPage));
            Routing.RegisterRoute("deliveryAndPayment", typeof(DeliveryAndPaymentPage));
            Routing.RegisterRoute("orderSubmit", typeof(OrderSubmitPage));

            Routing.RegisterRoute("restaurantMenu", typeof(RestaurantCardMenuPage));
            Routing.RegisterRoute("productDetail", typeof(ProductDetailPage));

            Routing.RegisterRoute("addAddress", typeof(AddAddressPage));
            Routing.RegisterRoute("orderDetail", typeof(OrderDetailPage));

            Routing.RegisterRoute("restaurantFilter", typeof(RestaurantFilterPage));

            Routing.RegisterRoute("userTabbedPage", typeof(UserTabbedPage));
            Routing.RegisterRoute("restaurantList", typeof(RestaurantListPage));
        }

        /// <summary>
        /// Returning true marks the press as handled; only a root-level restaurant list returns
        /// false, leaving the press to the platform. Example: on the orders root, back goes to
        /// //menu, then to //restaurantList, then false.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            string currentRoute = Shell.Current.CurrentItem.Route;
            // The stack includes the root page, so a count above 1 means pages were pushed on top
            // and one can be popped.
            int navStackCount = Shell.Current.CurrentItem.Navigation.NavigationStack.Count;
            // A "logout" item jumps to the restaurant list, and nothing else runs in that press.
            if (currentRoute == "logout")
            {
                Shell.Current.GoToAsync("//restaurantList");
            }
            else if (navStackCount > 1)
            {
                Shell.Current.Navigation.PopAsync();
            }
            else
            {
                if (currentRoute == "restaurantList")
                {
                    return false;
                }
                else if (currentRoute == "menu")
                {
                    Shell.Current.GoToAsync("//restaurantList");
                } else
                {
                    Shell.Current.GoToAsync("//menu");
                }
            }
            return true;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The account page is pushed onto the current stack rather than reached by route, and
            // the flyout is then closed so the new page is visible.
            Shell.Current.Navigation.PushAsync(new UserAccPage());
            Shell.Current.FlyoutIsPresented = false;

        }
    }
}
