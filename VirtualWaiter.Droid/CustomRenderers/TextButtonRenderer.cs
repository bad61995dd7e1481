/*
 * Renders TextButton on Android with size-20 text centered inside the native button.
 */
using Android.Content;
using VirtualWaiter.Droid.CustomRenderers;
using VirtualWaiter.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;

[assembly: ExportRenderer(typeof(TextButton), typeof(TextButtonRenderer))]
namespace VirtualWaiter.Droid.CustomRenderers
{
    public class TextButtonRenderer : ButtonRenderer
    {
        public TextButtonRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // TextSize is set in scaled pixels, so 20 follows the user's font-size setting.
                Control.TextSize = 20;
                // Gravity alignment makes the text position follow the Gravity set next, which is
                // what centers it.
                Control.TextAlignment = Android.Views.TextAlignment.Gravity;
                Control.Gravity = GravityFlags.Center;
            }
        }
    }

}
