/*
 * Launcher entry activity that shows the splash theme while it immediately starts MainActivity.
 */
using Android.App;

namespace VirtualWaiter.Droid
{
    /// <summary>
    /// NoHistory keeps this activity off the back stack, so pressing Back in MainActivity does not
    /// return to the splash.
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            StartActivity(typeof(MainActivity));
        }
    }

}
