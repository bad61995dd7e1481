/*
 * Builds the group-header template for the menu page's list. Each header is a HeaderCell whose
 * height follows the view model's HeaderHeight and which holds a bold label. The label shows the
 * group's Header text, is visible only when IsSubcategory is true, and sits on a background color
 * looked up first in page resources, then in application resources.
 */
using VirtualWaiter.Controls;
using Xamarin.Forms;

namespace VirtualWaiter.Views
{
    public partial class RestaurantMenuPage : ContentPage
    {
        private DataTemplate CreateHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerCell = new HeaderCell();
                // The explicit source ties the height to the page's viewModel, while the label
                // bindings below resolve against each group's binding context.
                headerCell.SetBinding(HeaderCell.CellHeightProperty, new Binding("HeaderHeight", source: viewModel));

                var label = new Label
                {
                    Margin = new Thickness(16, 16, 16, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(VisualElement.IsVisibleProperty, "IsSubcategory");
                label.SetBinding(Label.TextProperty, "Header");

                var contentView = new ContentView
                {
                    BackgroundColor = FindColorResource("SurfaceColor"),
                    Content = label
                };

                headerCell.View = contentView;
                return headerCell;
            });
        }

        private Color FindColorResource(string key)
        {
            // Page resources take precedence over application ones, and a stored value that isn't
            // a Color makes the cast throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return (Color)value;
            return Color.Default;
        }
    }
}
