/*
 * Builds the restaurant menu page and, in code, the card shown for each dish: a fixed-size cached
 * photo beside a column holding the name, an optional description and a price row. The constructor
 * sets the page's view model. CreateMenuItemTemplate returns a DataTemplate whose factory builds a
 * new view tree each time a cell is made. All of the card's bindings have no explicit source, so
 * they resolve against the cell's item. Colors and the converter come from GetResource, which
 * checks the page's resources before the application's.
 */
using FFImageLoading.Forms;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using PelviTro.Controls;

namespace VirtualWaiter.Views
{
    public partial class RestaurantCardMenuPage : ContentPage
    {
        public RestaurantCardMenuPage(RestaurantCardMenuViewModel viewModel)
        {

            InitializeComponent();
            // The binding context is set after InitializeComponent, so the bindings made there
            // resolve against this view model.
            BindingContext = viewModel;
            
        }

        private DataTemplate CreateMenuItemTemplate()
        {
            // The factory lambda runs once per created cell. Each dish therefore gets its own
            // controls, and the GetResource lookups happen at that moment rather than when the
            // template is defined.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var frame = new Frame
                {
                    HasShadow = true,
                    Margin = new Thickness(16),
                    CornerRadius = 10f
                };

                var grid = new Grid
                {
                    Margin = new Thickness(16, 0),
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // Column 0 and row 0 are both fixed at 120, giving the photo a 120x120 slot. Row 1
                // is Auto and holds nothing but the spanning details, so it only grows when the
                // text column is taller than 120.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(120) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var image = new CachedImage
                {
                    Margin = new Thickness(0, 8, 0, 8),
                    Aspect = Aspect.AspectFill,
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = ImageSource.FromFile("loading_image.jpg")
                };
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                image.SetBinding(CachedImage.SourceProperty, new Binding("ImageSource"));
                grid.Children.Add(image);

                var details = new StackLayout
                {
                    Margin = new Thickness(16, 16, 0, 16),
                    Spacing = 4
                };
                Grid.SetRow(details, 0);
                // Spanning both rows lets long text run below the photo's 120-unit row instead of
                // being clipped to it.
                Grid.SetRowSpan(details, 2);
                Grid.SetColumn(details, 1);

                var nameLabel = new Label
                {
                    FontSize = 16,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    TextColor = (Color)GetResource("OnSurfaceColor")
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                details.Children.Add(nameLabel);

                var descriptionLabel = new Label
                {
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    TextColor = (Color)GetResource("CaptionColor")
                };
                // Visibility goes through the converter stored under "stringToBool", so the
                // label's visibility follows the description string rather than a separate flag.
                // The cast throws if that resource is not an IValueConverter.
                descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: (IValueConverter)GetResource("stringToBool")));
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                details.Children.Add(descriptionLabel);

                var priceRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var saleIcon = new SvgIcon
                {
                    HeightRequest = 18,
                    WidthRequest = 18
                };
                saleIcon.SetValue(SvgIcon.IconFillProperty, Color.Gold);
                // The sale icon and the struck-through old price share the ActivePromotion
                // binding. Both appear only while it is true.
                saleIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivePromotion"));
                saleIcon.SetValue(CachedImage.SourceProperty, ImageSource.FromFile("sale.svg"));
                priceRow.Children.Add(saleIcon);

                var oldPriceLabel = new Label
                {
                    FontSize = 14,
                    TextColor = (Color)GetResource("DisabledColor"),
                    TextDecorations = TextDecorations.Strikethrough,
                    VerticalTextAlignment = TextAlignment.End
                };
                oldPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivePromotion"));
                // The "0.00" format always shows two decimals, so 12.5 becomes "12.50", using the
                // current culture's decimal separator.
                oldPriceLabel.SetBinding(Label.TextProperty, new Binding("OldPrice", stringFormat: "{0:0.00}"));
                priceRow.Children.Add(oldPriceLabel);

                var priceLabel = new Label
                {
                    MaxLines = 1
                };
                // The price label uses spans so that the bold amount and the smaller fixed
                // currency text can be styled differently within one label.
                var formattedPrice = new FormattedString();

                var priceSpan = new Span
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = (Color)GetResource("OnSurfaceColor")
                };
                priceSpan.SetBinding(Span.TextProperty, new Binding("Price", stringFormat: "{0:0.00}"));
                formattedPrice.Spans.Add(priceSpan);

                var currencySpan = new Span
                {
                    FontSize = 13,
                    Text = " PLN",
                    TextColor = (Color)GetResource("OnSurfaceColor")
                };
                formattedPrice.Spans.Add(currencySpan);

                priceLabel.FormattedText = formattedPrice;
                priceRow.Children.Add(priceLabel);

                details.Children.Add(priceRow);
                grid.Children.Add(details);

                frame.Content = grid;
                cell.View = frame;
                return cell;
            });
        }

        /// <summary>
        /// The page's own dictionary wins, so a key defined at both levels resolves to the page
        /// value. A key missing from both makes the application dictionary's indexer throw. A value
        /// of the wrong type makes the caller's cast throw.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
