/*
 * Renders EntryWithoutBorderCenter on Android as a borderless, centered text field. Once the base
 * renderer creates the native edit control, its underlined background is replaced with a
 * transparent drawable, and its text is centered with small side padding and no horizontal
 * scrollbar.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using PelviTro.Controls;
using VirtualWaiter.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(EntryWithoutBorderCenter), typeof(EntryWithoutBorderCenterRenderer))]
namespace VirtualWaiter.Droid.CustomRenderers
{
    class EntryWithoutBorderCenterRenderer : EntryRenderer
    {
        public EntryWithoutBorderCenterRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // A transparent GradientDrawable replaces the default underlined background, which
                // hides the border while the view still has a background object.
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent);
                Control.Background = gd;
                Control.Gravity = GravityFlags.Center;
                // Padding values are pixels: 8 on the left and right, 0 on the top and bottom.
                Control.SetPadding(8, 0, 8, 0);
                Control.HorizontalScrollBarEnabled = false;
            }
        }
    }
}
