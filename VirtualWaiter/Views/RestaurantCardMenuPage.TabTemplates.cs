/*
 * Builds two item templates in code: a rounded chip showing the bound item itself as text, and a
 * category tab showing the item's Name above a colored bar tied to IsSelected. Each template
 * creates new views for every item and gives its root a name scope that holds the inner views
 * under fixed names. The bar color comes from GetColorResource, which checks the page's resources
 * before the application's.
 */
using VirtualWaiter.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VirtualWaiter.Views
{
    public partial class RestaurantCardMenuPage : ContentPage
    {
        DataTemplate CreateChipTemplate()
        {
            return new DataTemplate(() =>
            {
                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HeightRequest = 38d,
                    HorizontalTextAlignment = TextAlignment.Center,
                    BackgroundColor = Color.White,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    StyleId = "TitleLabel"
                };
                // Path "." binds the label to the item itself, so the chip shows the item's string
                // form rather than a property of it.
                titleLabel.SetBinding(Label.TextProperty, ".");

                var frame = new Frame
                {
                    CornerRadius = 19f,
                    Padding = new Thickness(8d, 4d, 8d, 4d),
                    Margin = new Thickness(8d, 4d, 8d, 4d),
                    Content = titleLabel
                };

                var layout = new StackLayout();
                layout.Children.Add(frame);

                // The scope is attached to the root, so FindByName on that root finds the label.
                // Each item gets its own scope, so items don't clash over the shared name.
                var nameScope = new NameScope();
                NameScope.SetNameScope(layout, nameScope);
                ((INameScope)nameScope).RegisterName("TitleLabel", titleLabel);

                return layout;
            });
        }

        DataTemplate CreateCategoryTabTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0d,
                    BackgroundColor = Color.White
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // The first row takes all height left after the fixed 3-unit second row, which
                // holds the indicator bar.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });

                var titleLabel = new Label
                {
                    Padding = new Thickness(15d, 0d),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HeightRequest = 50d,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    StyleId = "TitleLabel"
                };
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(titleLabel);

                var activeIndicator = new BoxView
                {
                    BackgroundColor = GetColorResource("StaticPrimaryColor"),
                    StyleId = "ActiveIndicator"
                };
                Grid.SetRow(activeIndicator, 1);
                // The bar shows only while IsSelected is true. Because the binding is TwoWay,
                // setting the bar's IsVisible writes the value back to IsSelected.
                activeIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", BindingMode.TwoWay));
                grid.Children.Add(activeIndicator);

                var nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);
                ((INameScope)nameScope).RegisterName("TitleLabel", titleLabel);
                ((INameScope)nameScope).RegisterName("ActiveIndicator", activeIndicator);

                return grid;
            });
        }

        /// <summary>
        /// Uses the page's Resources when the key is there, else the application's dictionary,
        /// whose indexer throws if the key is missing. A value that isn't a Color fails the cast.
        /// </summary>
        Color GetColorResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
