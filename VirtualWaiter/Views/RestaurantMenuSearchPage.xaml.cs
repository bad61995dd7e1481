/*
 * Shows a searchable dish menu and opens a detail page for the dish the user taps. On each
 * appearance the view model reloads its data. Each keystroke rebuilds the displayed DishesList
 * from the full DishesAllList. The list and the BrakWnikow element are swapped so that only one of
 * them is visible at a time.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Models;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantMenuSearchPage : ContentPage
    {
        public RestaurantMenuSearchPage()
        {
            InitializeComponent();
            // The ListView is bound to the filtered collection, while DishesAllList keeps the
            // whole menu to filter from.
            Lista.ItemsSource = viewModel.DishesList;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await viewModel.LoadAsync();
           // Hides the list when the whole menu is empty, and shows it again when it is not.
           if(viewModel.DishesAllList.Count==0)
            {
                Lista.IsVisible = false;
                BrakWnikow.IsVisible = true;
            }
            else
            {
                Lista.IsVisible = true;
                BrakWnikow.IsVisible = false;
            }
        }

        private void CustomSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.DishesList.Clear();
            // string.Contains is ordinal and case-sensitive, so "piz" does not match "Pizza". Null
            // text becomes "", which matches every name.
            foreach (var item in viewModel.DishesAllList.Where(x => x.Name.Contains((sender as PelviTro.Controls.CustomSearchBar).Text ?? "")).ToList())
            {
                viewModel.DishesList.Add(item);
            }
            if (viewModel.DishesList.Count == 0)
            {
                Lista.IsVisible = false;
                BrakWnikow.IsVisible = true;
            }
            else
            {
                Lista.IsVisible = true;
                BrakWnikow.IsVisible = false;
            }
            // Empty or null text puts back the whole menu in its original order.
            if (string.IsNullOrEmpty((sender as PelviTro.Controls.CustomSearchBar).Text))
            {
                viewModel.DishesList.Clear();
                foreach (var item in viewModel.DishesAllList)
                {
                    viewModel.DishesList.Add(item);
                }
            }
        }

        private async void Lista_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!IsBusy)
            {
                IsBusy = true;
                DishModel dishModel = e.SelectedItem as DishModel;
                // The shared model's Count is reset to 1 before the detail page receives it.
                dishModel.Count = 1;
                ProductDetailPage productDetailPage = new ProductDetailPage(dishModel);
                (sender as ListView).SelectedItem = null;
                await Shell.Current.Navigation.PushAsync(productDetailPage, true);
                IsBusy = false;
            }
        }
    }
}
