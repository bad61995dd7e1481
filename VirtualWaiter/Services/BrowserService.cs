using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VirtualWaiter.Services
{
    public static class BrowserService
    {
        /// <summary>
        /// Opens the address in the device's browser, outside the app.
        /// </summary>
        public static Task OpenBrowser(string url)
        {
            return Browser.OpenAsync(url);
        }
    }
}
