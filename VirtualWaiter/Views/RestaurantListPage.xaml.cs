using System;
using System.Linq;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantListPage : ContentPage
    {
        public RestaurantListPage()
        {
            InitializeComponent();
            // The view model's FilterChanged event reruns Search, so filter changes are searched
            // without a handler in this page.
            viewModel.FilterChanged += async (s, e) => await viewModel.Search();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // While the static DoNotRefresh flag is set, the page keeps whatever Items already
            // holds instead of reloading.
            if (!ShellNavigationViewModel.DoNotRefresh)
            {
                await viewModel.LoadAsync();
            }
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.Items.Clear();
            // Contains is an ordinal, case-sensitive substring match, so "Piz" keeps "Pizza Roma"
            // but drops "pizza bar".
            foreach (var item in viewModel.AllItems.Where(x => x.Name.Contains((sender as SearchBar).Text ?? "")).ToList())
            {
                viewModel.Items.Add(item);
            }
            // An empty or null query restores the full list.
            if (string.IsNullOrEmpty((sender as SearchBar).Text))
            {
                viewModel.Items.Clear();
                foreach (var item in viewModel.AllItems)
                {
                    viewModel.Items.Add(item);
                }
            }
        }

        void SearchBar_Unfocused(object sender, FocusEventArgs e)
        {
            // Losing focus swaps the search bar back out for the header and search button.
            viewModel.IsHeaderVisible = true;
            viewModel.IsSearchBarVisible = false;
            viewModel.IsSearchButtonVisible = true;
        }

        private void searchBar_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Focusing the bar as soon as it becomes visible lets typing start at once.
            if (e.PropertyName.Equals("IsVisible") && (sender as SearchBar).IsVisible)
            {
                (sender as SearchBar).Focus();
            }
        }

        private void SwitchControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("state"))
            {
                // The flag is flipped rather than read from the switch, so it stays correct only
                // if both start in step.
                viewModel.OnlyWithDelivery = !viewModel.OnlyWithDelivery;
            }
        }
    }
}
