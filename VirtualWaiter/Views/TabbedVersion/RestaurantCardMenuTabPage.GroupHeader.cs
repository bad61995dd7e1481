/*
 * Builds the header cell for menu groups. It is a bold label inside a view with the surface
 * colour. The label's text and visibility bind to the group, and the cell height binds to the
 * page's view model.
 */
using VirtualWaiter.Controls;
using Xamarin.Forms;

namespace VirtualWaiter.Views.TabbedVersion
{
    public partial class RestaurantCardMenuTabPage : ContentPage
    {
        private object LoadHeaderCell()
        {
            var label = new Label
            {
                Margin = new Thickness(16.0, 16.0, 16.0, 0.0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16.0,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Groups whose IsSubcategory is false hide the label but keep the surface background.
            label.SetBinding(VisualElement.IsVisibleProperty, "IsSubcategory");
            label.SetBinding(Label.TextProperty, "Header");

            var content = new ContentView
            {
                BackgroundColor = (Color)LookupStaticResource("SurfaceColor"),
                Content = label
            };

            var cell = new HeaderCell
            {
                View = content
            };
            // The explicit source makes the height come from the page's view model instead of the
            // group's binding context.
            cell.SetBinding(HeaderCell.CellHeightProperty, new Binding("HeaderHeight", source: viewModel));
            return cell;
        }

        private object LookupStaticResource(string key)
        {
            // Page resources are checked first, so they override application-wide entries with the
            // same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
