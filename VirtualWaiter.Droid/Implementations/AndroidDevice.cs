/*
 * Supplies IDevice through the Xamarin.Forms dependency service and returns the device's Android
 * ID from secure settings as its identifier string.
 */
using Android.App;
using Android.Provider;
using VirtualWaiter.Droid.Implementations;
using VirtualWaiter.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidDevice))]
namespace VirtualWaiter.Droid.Implementations
{
    public class AndroidDevice : IDevice
    {
        public string GetIdentifier()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
