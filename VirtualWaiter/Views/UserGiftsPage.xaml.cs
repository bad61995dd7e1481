/*
 * Each time it appears, this Xamarin.Forms page shows the needUserLoggedView panel only for a
 * guest user.
 */
using VirtualWaiter.Helpers;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class UserGiftsPage :ContentPage
    {
        public UserGiftsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A null current user yields null, which is not true, so the panel stays hidden; only
            // an explicit guest flag shows it.
            if (DatabaseHelper.GetCurrentUser()?.IsGuest == true)
            {
                needUserLoggedView.IsVisible = true;
            }
            else
            {
                needUserLoggedView.IsVisible = false;
            }
        }
    }
}
