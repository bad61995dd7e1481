/*
 * Builds, entirely in code, the list cell for one menu item: a ViewCell holding a grid with the
 * item image on the left, name, description and price details on the right, and a thin separator
 * along the bottom. The nested template keeps the owning page so colour and converter lookups try
 * the page's resources before the application's. Item values reach the views only through bindings
 * against the cell's binding context, so one template serves every item in the list.
 */
using System;
using Xamarin.Forms;
using VirtualWaiter.Models;
using VirtualWaiter.Helpers;
using Xamarin.Forms.Xaml.Diagnostics;
using FFImageLoading.Forms;
using PelviTro.Controls;

namespace VirtualWaiter.Views.TabbedVersion
{
    public partial class RestaurantCardMenuTabPage : ContentPage
    {
        private sealed class MenuItemTemplate
        {
            private readonly RestaurantCardMenuTabPage page;

            internal MenuItemTemplate(RestaurantCardMenuTabPage page)
            {
                this.page = page;
            }

            /// <summary>
            /// Looks in the page's resources first, skipping the page when it or its dictionary is
            /// null. Otherwise it falls back to the application dictionary's indexer, so a key
            /// absent from both is not handled here. Callers cast the result straight to Color or
            /// IValueConverter, so the resource must have that type.
            /// </summary>
            private object FindResource(string key)
            {
                if (page != null && page.Resources != null && page.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Each call builds a new view tree and returns it as object, the shape a DataTemplate
            /// factory expects.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Margin = new Thickness(16, 0),
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // The fixed 112-wide first column holds the image; the second column takes the
                // remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(112) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Row 0 is a fixed 116 high. The auto row 1 grows only when the details are taller
                // than that, and row 2 is the one-unit separator line.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(116) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                // With 16 above and below inside the 116-high row, the image area is 84 high and
                // 112 wide, cropped to fill it.
                var image = new CachedImage
                {
                    Margin = new Thickness(0, 16, 0, 16),
                    Aspect = Aspect.AspectFill,
                    DownsampleToViewSize = true,
                    LoadingDelay = 1,
                    LoadingPlaceholder = ImageSource.FromFile("loading_image.jpg")
                };
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                image.SetBinding(CachedImage.SourceProperty, new Binding("ImageSource"));
                grid.Children.Add(image);

                var separator = new BoxView
                {
                    Opacity = 0.12,
                    Color = Color.Black
                };
                Grid.SetRow(separator, 2);
                Grid.SetColumn(separator, 0);
                // Spanning both columns stretches the separator across the full width of the cell.
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                var details = new StackLayout
                {
                    Margin = new Thickness(16, 16, 0, 16),
                    Spacing = 4
                };
                Grid.SetRow(details, 0);
                // Spanning rows 0 and 1 lets long text push the auto row taller instead of being
                // clipped at 116.
                Grid.SetRowSpan(details, 2);
                Grid.SetColumn(details, 1);

                var nameLabel = new Label
                {
                    FontSize = 16,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    TextColor = (Color)FindResource("OnSurfaceColor")
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                details.Children.Add(nameLabel);

                var descriptionLabel = new Label
                {
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    TextColor = (Color)FindResource("CaptionColor")
                };
                // Visibility is derived from the Description string by the stringToBool resource
                // converter, while the text binds to the same property.
                descriptionLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Description", converter: (IValueConverter)FindResource("stringToBool")));
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                details.Children.Add(descriptionLabel);

                var priceRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var saleIcon = new SvgIcon
                {
                    HeightRequest = 18,
                    WidthRequest = 18,
                    Source = ImageSource.FromFile("sale.svg")
                };
                saleIcon.SetValue(SvgIcon.IconFillProperty, Color.Gold);
                // The sale icon and the struck-through old price share the ActivePromotion
                // binding, so both show or hide together.
                saleIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivePromotion"));
                priceRow.Children.Add(saleIcon);

                var oldPriceLabel = new Label
                {
                    FontSize = 14,
                    TextColor = (Color)FindResource("DisabledColor"),
                    TextDecorations = TextDecorations.Strikethrough,
                    VerticalTextAlignment = TextAlignment.End
                };
                oldPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivePromotion"));
                // The "0.00" format always gives two decimals, e.g. 12.5 becomes "12.50", using
                // the current culture's decimal separator.
                oldPriceLabel.SetBinding(Label.TextProperty, new Binding("OldPrice", stringFormat: "{0:0.00}"));
                priceRow.Children.Add(oldPriceLabel);

                // Price and currency are spans of one label so they share a line with different
                // weights and sizes.
                var priceSpan = new Span
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = (Color)FindResource("OnSurfaceColor")
                };
                priceSpan.SetBinding(Span.TextProperty, new Binding("Price", stringFormat: "{0:0.00}"));

                // The currency suffix is fixed text with a leading space, not bound to the item.
                var currencySpan = new Span
                {
                    FontSize = 13,
                    Text = " PLN",
                    TextColor = (Color)FindResource("OnSurfaceColor")
                };

                var formattedPrice = new FormattedString();
                formattedPrice.Spans.Add(priceSpan);
                formattedPrice.Spans.Add(currencySpan);

                var priceLabel = new Label
                {
                    MaxLines = 1,
                    FormattedText = formattedPrice
                };
                priceRow.Children.Add(priceLabel);

                details.Children.Add(priceRow);
                grid.Children.Add(details);

                // The grid is wrapped in a ViewCell, the cell type list views render from a
                // template.
                return new ViewCell
                {
                    View = grid
                };
            }
        }
    }
}
