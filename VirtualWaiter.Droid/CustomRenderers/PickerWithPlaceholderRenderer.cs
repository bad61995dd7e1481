/*
 * Shows a PickerWithPlaceholder's Placeholder text as the native control's hint. The hint is set
 * when the element is attached and again whenever Placeholder changes. The base renderer's own
 * hint update is redirected to UpdatePlaceholder as well, so all three paths use that one method.
 */
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using VirtualWaiter.Droid.CustomRenderers;
using VirtualWaiter.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(PickerWithPlaceholder),
    typeof(PickerWithPlaceholderRenderer))]
namespace VirtualWaiter.Droid.CustomRenderers
{
    public class PickerWithPlaceholderRenderer : PickerRenderer
    {
        /// <summary>
        /// Typed copy of Element, filled in OnElementChanged or lazily by UpdatePlaceholder.
        /// </summary>
        PickerWithPlaceholder _pickerWithPlaceholder;

        public PickerWithPlaceholderRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                _pickerWithPlaceholder = Element as PickerWithPlaceholder;
                UpdatePlaceholder();
                if (_pickerWithPlaceholder.SelectedIndex <= -1)
                {
                    UpdatePlaceholder();
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Other property changes go only to the base handler; the null check skips updates
            // until an element has been cached.
            if (_pickerWithPlaceholder != null &&
                e.PropertyName.Equals(PickerWithPlaceholder.PlaceholderProperty.PropertyName))
            {
                UpdatePlaceholder();
            }
        }

        /// <summary>
        /// Replaces the base renderer's hint logic, so whenever the base refreshes placeholder
        /// text, the hint comes from Placeholder.
        /// </summary>
        protected override void UpdatePlaceHolderText()
        {
            UpdatePlaceholder();
        }

        void UpdatePlaceholder()
        {
            // If this runs from within base.OnElementChanged, the field is not yet assigned, so
            // the element is fetched here.
            if (_pickerWithPlaceholder == null)
            {
                _pickerWithPlaceholder = Element as PickerWithPlaceholder;
            }

            // A null Placeholder leaves whatever hint the control already has.
            if (_pickerWithPlaceholder.Placeholder != null)
            {
                Control.Hint = _pickerWithPlaceholder.Placeholder;
            }
        }
    }
}
