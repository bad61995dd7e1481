/*
 * Page that shows a prompt view while the shared HTTP connection has no current API URL.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using VirtualWaiter.ViewModels;
using VirtualWaiter.Views;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpinionPage : ContentPage
    {
        public OpinionPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rechecked on every appearance, so the prompt hides after a URL is set elsewhere;
            // null and empty both count as unset.
            needSelectRestaurantView.IsVisible = string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl);
        }
    }
}
