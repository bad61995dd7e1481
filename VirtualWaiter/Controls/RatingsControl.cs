/*
 * Turns a nullable rating into five filled or empty stars followed by the value with one decimal,
 * all in a single label. Each change of the bindable Rating reruns UpdateRating. The constructor
 * also calls it once, so visibility is already right before any binding sets a value.
 */
using System;
using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Shows a rating from 0 to 5 as stars followed by the value, e.g. "★★★★☆ 4.2". A null rating
    /// hides the control.
    /// </summary>
    public class RatingsControl : ContentView
    {
        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(double?), typeof(RatingsControl), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RatingsControl)bindable).UpdateRating());

        public double? Rating
        {
            get => (double?)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        readonly Label label = new Label { FontSize = 13, TextColor = Color.Goldenrod };

        public RatingsControl()
        {
            Content = label;
            UpdateRating();
        }

        void UpdateRating()
        {
            IsVisible = Rating.HasValue;
            if (!Rating.HasValue)
                return;

            // The value is clamped to 0..5 before rounding, so 7 gives five stars. Math.Round
            // sends halves to the even number, so 2.5 gives two stars. The text shows the
            // unclamped value, e.g. "7.0", in the current culture's number format.
            int stars = (int)Math.Round(Math.Max(0, Math.Min(5, Rating.Value)));
            label.Text = new string('★', stars) + new string('☆', 5 - stars) + " " + Rating.Value.ToString("0.0");
        }
    }
}
