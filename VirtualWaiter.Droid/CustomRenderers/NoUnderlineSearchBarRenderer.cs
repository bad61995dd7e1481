/*
 * The renderer is registered for the stock SearchBar type, so it draws every SearchBar in the app
 * on Android. It hides the underline beneath the search field by making the framework's search
 * plate transparent.
 */
using Android.Content;
using Android.Graphics;
using VirtualWaiter.Droid.CustomRenderers;
using VirtualWaiter.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SearchBar), typeof(NoUnderlineSearchBarRenderer))]
namespace VirtualWaiter.Droid.CustomRenderers
{
    public class NoUnderlineSearchBarRenderer : SearchBarRenderer
    {
        public NoUnderlineSearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // The plate view is looked up by its full framework resource name, so the defType
                // and package arguments can be null.
                int plateId = Resources.GetIdentifier("android:id/search_plate", null, null);
                // A transparent plate no longer shows the line drawn by its background.
                Control.FindViewById(plateId).SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
