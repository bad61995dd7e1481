/*
 * Search page whose view model's SearchClicked event is re-raised as the page's own event. The
 * placemark constructor chains to the parameterless one, then sets up the geolocation UI.
 */
using System;
using System.Threading.Tasks;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;

namespace VirtualWaiter.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RestaurantSearchPage : ContentPage
  {
    public RestaurantSearchPage()
    {
      InitializeComponent();

      // Page subscribers get the view model's sender and arguments unchanged.
      viewModel.SearchClicked += (s, e) => {
        SearchClicked?.Invoke(s, e);
      };

      ShellNavigationViewModel.DoNotRefresh = true;
    }

    public RestaurantSearchPage(Placemark placemark) : this()
    {
      // A null placemark only hides the geolocation UI.
      if (placemark != null) {
        viewModel.Placemark = placemark;
        viewModel.IsGeolocationVisible = true;
      } else {
        viewModel.IsGeolocationVisible = false;
      }

    }

    public event EventHandler<SearchedLocationEventArgs> SearchClicked;

    protected async override void OnAppearing()
    {
      base.OnAppearing();

      viewModel.LoadAsync();

      // Focus follows a 600 ms pause.
      await Task.Delay(600);

      searchBar.Focus();
    }

    void OnSearchBarSearchButtonPressed(object sender, EventArgs e)
    {
      // The search bar's current text becomes the command parameter.
      viewModel.SearchCommand.Execute(searchBar.Text);
    }
  }
}
