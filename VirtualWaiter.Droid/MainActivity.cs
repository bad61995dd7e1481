/*
 * Android entry activity: it initialises Xamarin.Forms with the saved state and then hands the
 * window to the shared App. Init has to come first, before App is built.
 */
using Android.App;
using Android.OS;

namespace VirtualWaiter.Droid
{
    [Activity(Label = "VirtualWaiter", Theme = "@style/MainTheme")]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}
