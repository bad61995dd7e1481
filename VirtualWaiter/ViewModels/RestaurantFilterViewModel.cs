/*
 * Exposes the delivery-only filter as a bool stored under the "OnlyWithDelivery" preference as 1
 * or 0, and clears the shared DoNotRefresh flag on construction.
 */
namespace VirtualWaiter.ViewModels
{
    public class RestaurantFilterViewModel : ShellNavigationViewModel
    {
        public bool OnlyWithDelivery
        {
            get => Xamarin.Essentials.Preferences.Get("OnlyWithDelivery", 0) == 1;
            set { Xamarin.Essentials.Preferences.Set("OnlyWithDelivery", value ? 1 : 0); OnPropertyChanged("OnlyWithDelivery"); }
        }

        public RestaurantFilterViewModel()
        {
            DoNotRefresh = false;
        }
    }
}
