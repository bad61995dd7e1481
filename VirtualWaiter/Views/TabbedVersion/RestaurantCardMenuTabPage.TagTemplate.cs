/*
 * Builds the item template for the tag list and looks up the resources it needs. Each tag appears
 * as a white grid holding a rounded frame. The frame's background comes from the tag's IsSelected
 * flag through a converter, and its label shows the tag's Title. Resource keys are looked up in
 * the page's own resources first, then in the application's.
 */
using System.Collections.Generic;
using Xamarin.Forms;

using VirtualWaiter.Controls;
using VirtualWaiter.Views;
using VirtualWaiter.Models;
using VirtualWaiter.ViewModels;

namespace VirtualWaiter.Views.TabbedVersion
{
    /// <summary>
    /// Menu Tab Page containing all items as cards stacked on one-another (like in Tinder)
    /// </summary>
    public partial class RestaurantCardMenuTabPage : ContentPage
    {
        private readonly List<Color> _colorStack = new List<Color>
        {
            Color.FromRgb(33, 150, 243),
            Color.FromRgb(156, 39, 176),
            Color.FromRgb(255, 152, 0),
            Color.FromRgb(159, 156, 167),
            Color.FromRgb(255, 139, 158),
            Color.FromRgb(21, 31, 51),
            Color.FromRgb(255, 4, 128),
            Color.FromRgb(20, 186, 242),
        };

        /// <summary>
        /// Template for a single tag: a rounded frame colored by its selection state, showing the tag title
        /// </summary>
        private DataTemplate CreateTagTemplate()
        {
            // The factory lambda runs for each realized item, so every tag gets its own grid,
            // frame and label, bound to that item's context.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    BackgroundColor = Color.White
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                // Both casts throw if the key resolves to a value of another type.
                var frame = new Frame
                {
                    CornerRadius = 20,
                    BorderColor = (Color)FindStaticResource("StaticPrimaryColor"),
                    Margin = new Thickness(4),
                    Padding = new Thickness(16, 8)
                };
                // The converter turns the boolean selection state into the frame's background
                // color.
                frame.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding(nameof(TagsViewModel.IsSelected), converter: (IValueConverter)FindStaticResource("boolToColorTags")));
                Grid.SetRow(frame, 0);

                // The fixed 50-unit height plus centered text keeps tags a uniform height.
                var titleLabel = new Label
                {
                    StyleId = "TitleLabel",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    HeightRequest = 50,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center
                };
                titleLabel.SetBinding(Label.TextProperty, nameof(TagsViewModel.Title));

                frame.Content = titleLabel;
                grid.Children.Add(frame);
                return grid;
            });
        }

        private object FindStaticResource(string key)
        {
            // Checking the page dictionary first lets a page-level key override an
            // application-level one.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The dictionary indexer throws KeyNotFoundException when neither dictionary holds the
            // key.
            return Application.Current.Resources[key];
        }
    }
}
