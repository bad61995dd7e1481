/*
 * Each time this page appears, it shows a prompt view only when the shared HTTP connection has no
 * API address.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaiterCallingPage : ContentPage
    {
        public WaiterCallingPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This is rechecked on every appearance, so the prompt hides once an address is set
            // elsewhere; null and empty both count as unset.
            needSelectRestaurantView.IsVisible = string.IsNullOrEmpty(ViewModels.BaseViewModel.HttpConnection.CurrentApiUrl);
        }
    }
}
