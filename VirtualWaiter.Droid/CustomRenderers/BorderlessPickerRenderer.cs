/*
 * Renders BorderlessPicker on Android. After the base renderer creates the native picker control,
 * the renderer clears the control's background so the default underline disappears, and centers
 * the text.
 */
using Android.Content;
using Android.Graphics.Drawables;
using VirtualWaiter.Droid.CustomRenderers;
using VirtualWaiter.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;

[assembly: ExportRenderer(typeof(BorderlessPicker), typeof(BorderlessPickerRenderer))]
namespace VirtualWaiter.Droid.CustomRenderers
{
    public class BorderlessPickerRenderer : PickerRenderer
    {
        public BorderlessPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Control exists only after base.OnElementChanged has built it, so styling must come
            // after that call and is skipped while it is null.
            if (Control != null)
            {
                Control.Background = null;
                Control.Gravity = GravityFlags.Center;
            }
        }
    }
}
