/*
 * Rebuilds the restaurant information page every time it appears, from data the page's view model
 * loads. When no API URL is selected it only shows the "select a restaurant" view and leaves the
 * dynamic areas empty. Otherwise it loads the view model, then fills the phone, email and
 * navigation areas in turn. Each phone number or email becomes a swipe view, and an empty list
 * becomes a single "-" placeholder frame. The navigation area gets a map with the
 * legal-information swipe view on top, or a placeholder when there is no legal information.
 */
using System;
using VirtualWaiter.Controls;
using VirtualWaiter.Helpers;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;


namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : ContentPage
    {
        public InfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, not only the first, so the content follows whichever
        /// restaurant API is currently selected.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // These three containers are cleared first because each later step only adds children;
            // without this, returning to the page would stack a second copy of every entry.
            PhoneLayout.Children.Clear();
            EmailLayout.Children.Clear();
            NavigationGrid.Children.Clear();

            // The prompt is visible only when there is no API URL, and hidden as soon as one is
            // set.
            needSelectRestaurantView.IsVisible = string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl) ? true : false;

            // With an empty or null URL nothing is loaded and the cleared layouts stay empty.
            if (!string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl))
            {
                // Loading must finish before the loops below, since they read the lists and
                // strings it fills.
                await viewModel.LoadAsync();

                foreach (var item in viewModel.PhoneNumbers)
                {
                    // The three localized strings are passed to each swipe view; the last three
                    // arguments stay empty here because only the navigation view below uses header
                    // and coordinates.
                    RestaurantInfoSwipeView restaurantInfoSwipeView = new RestaurantInfoSwipeView(
                        RestaurantSwipeViewType.PHONE,
                        item,
                        viewModel.GetResourceByKey("error"),
                        viewModel.GetResourceByKey("oops"),
                        viewModel.GetResourceByKey("ok"),
                        "",
                        "",
                        "");

                    PhoneLayout.Children.Add(restaurantInfoSwipeView);
                }

                // An empty list adds no swipe views, so one "-" frame keeps the section from
                // appearing blank, e.g. zero numbers gives exactly one placeholder.
                if (viewModel.PhoneNumbers.Count == 0)
                {
                    Frame frame = new Frame
                    {
                        HasShadow = true,
                        Padding = new Thickness(0),
                        Margin = new Thickness(16, 0, 16, 0),
                        Content = new Label
                        {
                            Text = "-",
                            Margin = new Thickness(16, 8),
                            LineHeight = 1.5
                        }
                    };
                    PhoneLayout.Children.Add(frame);
                }

                foreach (var item in viewModel.Emails)
                {
                    RestaurantInfoSwipeView restaurantInfoSwipeView = new RestaurantInfoSwipeView(
                        RestaurantSwipeViewType.MAIL,
                        item,
                        viewModel.GetResourceByKey("error"),
                        viewModel.GetResourceByKey("oops"),
                        viewModel.GetResourceByKey("ok"),
                        "",
                        "",
                        "");

                    EmailLayout.Children.Add(restaurantInfoSwipeView);
                }

                if (viewModel.Emails.Count == 0)
                {
                    Frame frame = new Frame
                    {
                        HasShadow = true,
                        Padding = new Thickness(0),
                        Margin = new Thickness(16, 0, 16, 0),
                        Content = new Label
                        {
                            Text = "-",
                            Margin = new Thickness(16, 8),
                            LineHeight = 1.5
                        }
                    };
                    EmailLayout.Children.Add(frame);
                }

                // Only the navigation section is guarded, so a failure here leaves the phone and
                // email entries already added in place.
                try
                {
                    // The map is shown only when legal information exists; coordinates alone do
                    // not trigger it.
                    if (!string.IsNullOrEmpty(viewModel.LegalInformation))
                    {
                        StackLayout vertStackLayout = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.End
                        };

                        // Centred on the restaurant's position with a 5-mile radius, the same
                        // position the pin uses.
                        Map map = new Map(MapSpan.FromCenterAndRadius(viewModel.map.position, Distance.FromMiles(5)))
                        {

                        };

                        var pin = new Pin
                        {

                            Label = viewModel.map.label,
                            Address = viewModel.map.address,
                            Type = PinType.Place,
                            Position = viewModel.map.position
                        };
                        map.Pins.Add(pin);
                        // The arguments are left, right, top, bottom with exclusive ends, so the
                        // map spans columns 0–1 and rows 0–1.
                        NavigationGrid.Children.Add(map, 0, 2, 0, 2);

                        /*LEGAL INFORMATION*/
                        RestaurantInfoSwipeView restaurantInfoSwipeView = new RestaurantInfoSwipeView(
                                        RestaurantSwipeViewType.NAVIGATION,
                                        viewModel.LegalInformation,
                                        viewModel.GetResourceByKey("error"),
                                        viewModel.GetResourceByKey("oops"),
                                        viewModel.GetResourceByKey("ok"),
                                        viewModel.Header,
                                        viewModel.Longitude,
                                        viewModel.Latitude);

                        vertStackLayout.Children.Add(restaurantInfoSwipeView);
                        // Placed at column 0, row 1, inside the map's area; the Start/End options
                        // pin it to the lower left over the map.
                        NavigationGrid.Children.Add(vertStackLayout, 0, 1);
                    }
                    else
                    {
                        // Without legal information there is no map, only the placeholder in the
                        // same cell.
                        StackLayout vertStackLayout = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.End
                        };

                        Frame frame = new Frame
                        {
                            HasShadow = true,
                            Padding = new Thickness(0),
                            Margin = new Thickness(16, 0, 16, 0),
                            Content = new Label
                            {
                                Text = "-",
                                Margin = new Thickness(16, 8),
                                LineHeight = 1.5
                            }
                        };

                        vertStackLayout.Children.Add(frame);
                        NavigationGrid.Children.Add(vertStackLayout, 0, 1);
                    }
                }
                catch (Exception)
                {
                }
            }
        }





    }
}
