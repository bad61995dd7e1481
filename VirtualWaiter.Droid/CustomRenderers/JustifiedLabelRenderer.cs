/*
 * Renders JustifiedLabel on Android by turning on inter-word justification on the native text
 * view, so each line of multi-line text is stretched to both edges.
 */
using Android.Content;
using Android.Text;
using VirtualWaiter.Droid.CustomRenderers;
using VirtualWaiter.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(JustifiedLabel), typeof(JustifiedLabelRenderer))]
namespace VirtualWaiter.Droid.CustomRenderers
{
    public class JustifiedLabelRenderer : LabelRenderer
    {
        public JustifiedLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // InterWord widens the gaps between words on each line except a paragraph's last
                // line; JustificationMode is an Android API level 26 property.
                Control.JustificationMode = JustificationMode.InterWord;
            }
        }
    }
}
