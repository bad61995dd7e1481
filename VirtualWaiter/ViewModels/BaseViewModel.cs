using VirtualWaiter.Helpers;
using VirtualWaiter.Models;

namespace VirtualWaiter.ViewModels
{
    /// <summary>
    /// Root of the view models: change notification, the IsBusy guard, and the one HTTP client the
    /// whole app shares.
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        /// <summary>
        /// Created once, so the bearer token and the restaurant address set on it hold for every
        /// page.
        /// </summary>
        public static HttpConnection HttpConnection { get; } = new HttpConnection();

        bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set => Set(ref isBusy, value);
        }
    }
}
