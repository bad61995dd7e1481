/*
 * Renders EntryWithoutBorder on Android like the centered variant, but left-aligned. After the
 * base renderer builds the native edit control, the underlined background is swapped for a
 * transparent drawable and the text sits at the left, vertically centered.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using PelviTro.Controls;
using VirtualWaiter.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(EntryWithoutBorder), typeof(EntryWithoutBorderRenderer))]
namespace VirtualWaiter.Droid.CustomRenderers
{
    class EntryWithoutBorderRenderer : EntryRenderer
    {
        public EntryWithoutBorderRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent);
                Control.Background = gd;
                // Left aligns the text horizontally, while CenterVertical keeps it in the middle
                // of the control's height.
                Control.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                // Padding is in pixels, giving 8 on each side and none above or below.
                Control.SetPadding(8, 0, 8, 0);
            }
        }
    }
}
