/*
 * Page that forwards its view model's search event to its own subscribers and shows geolocation
 * only when given a placemark. On appearing, it loads the view model and focuses the search bar,
 * and the search button runs the view model's search command.
 */
using System;
using System.Threading.Tasks;
using VirtualWaiter.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views.TabbedVersion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantSearchTabPage : ContentPage
    {
        public RestaurantSearchTabPage()
        {
            InitializeComponent();
            // Handlers attached to the page receive the original sender and arguments.
            viewModel.SearchClicked += (s, e) => SearchClicked?.Invoke(s, e);
        }

        public event EventHandler<SearchedLocationEventArgs> SearchClicked;

        /// <summary>
        /// Chains to the parameterless constructor, so the view model is set up before the
        /// placemark is applied.
        /// </summary>
        public RestaurantSearchTabPage(Placemark placemark):this()
        {
            if (placemark != null)
            {
                viewModel.Placemark = placemark;
                viewModel.IsGeolocationVisible = true;
            }
            else
            {
                viewModel.IsGeolocationVisible = false;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            viewModel.LoadAsync();
            await Task.Delay(600);
            searchBar.Focus();
        }

        private void OnSearchBarSearchButtonPressed(object sender, EventArgs e)
        {
            viewModel.SearchCommand.Execute(searchBar.Text);
        }
    }
}
