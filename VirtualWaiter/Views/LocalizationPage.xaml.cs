/*
 * Each time the page appears, it shows needSelectRestaurantView only while the shared HTTP
 * connection has no current API URL.
 */
using VirtualWaiter.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocalizationPage : ContentPage
    {
        public LocalizationPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The check runs on every appearance, so a URL set while the page was hidden takes
            // effect on return.
            needSelectRestaurantView.IsVisible = string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl);
        }
    }
}
