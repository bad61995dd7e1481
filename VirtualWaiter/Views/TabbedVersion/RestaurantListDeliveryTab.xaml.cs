/*
 * Code-behind for a tabbed restaurant list page. It loads data each time the page appears and
 * reruns the view model's search whenever its filter changes. It also narrows the shown items by
 * name as the search text changes and swaps the header and search controls when the search bar
 * loses focus.
 */
using VirtualWaiter.Models;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VirtualWaiter.ViewModels;
using System.ComponentModel;

namespace VirtualWaiter.Views.TabbedVersion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantListDeliveryTab : ContentPage
    {
        public RestaurantListDeliveryTab()
        {
            InitializeComponent();
            // Attached once per page instance, so every filter change, including a delivery
            // toggle, triggers a new search.
            viewModel.FilterChanged += async (s, e) => await viewModel.Search();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first.
            await viewModel.LoadAsync();
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Items is rebuilt from AllItems, and Contains is case-sensitive, so "pizza" does not
            // match "Pizza Roma".
            viewModel.Items.Clear();
            if (!string.IsNullOrEmpty((sender as SearchBar).Text))
            {
                foreach (var item in viewModel.AllItems.Where(x => x.Name.Contains((sender as SearchBar).Text)).ToList())
                {
                    viewModel.Items.Add(item);
                }
            }
            else
            {
                foreach (var item in viewModel.AllItems)
                {
                    viewModel.Items.Add(item);
                }
            }

        }

        private void SearchBar_Unfocused(object sender, FocusEventArgs e)
        {
            viewModel.IsHeaderVisible = true;
            viewModel.IsSearchBarVisible = false;
            viewModel.IsSearchButtonVisible = true;
        }

        private void searchBar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Focuses only when the bar becomes visible, so showing it puts the cursor there.
            if (e.PropertyName.Equals("IsVisible") && (sender as SearchBar).IsVisible)
            {
                (sender as SearchBar).Focus();
            }
        }
        private void SwitchControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("state"))
            {
                // Flips the flag instead of reading the switch, relying on one "state" change per
                // toggle.
                viewModel.OnlyWithDelivery = !viewModel.OnlyWithDelivery;
            }
        }
    }
}
