/*
 * Sets up the order submit page at runtime and builds, in code, the list cell that shows one order
 * item. The XAML is loaded first, and then the named view model and checkbox are looked up from
 * it. Each cell is a three-column grid: the count, the name and the formatted price on the first
 * row, additions as a caption on the second, and a thin separator at the bottom. Text colors are
 * read from the page's resources first and then from the application's.
 */
using System;
using Xamarin.Forms;

namespace VirtualWaiter.Views
{
    public partial class OrderSubmitPage : ContentPage
    {
        private void __InitComponentRuntime()
        {
            // This must run before the FindByName calls, because the named elements exist in this
            // page's name scope only after the XAML has been parsed.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::VirtualWaiter.Views.OrderSubmitPage));
            viewModel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::VirtualWaiter.ViewModels.OrderSubmitViewModel>(this, "viewModel");
            shopRegulationsCheckbox = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PelviTro.Controls.CheckboxWithText>(this, "shopRegulationsCheckbox");
        }

        /// <summary>
        /// The bindings expect the item context to expose Count, Name, Price and AdditionsLabel. A
        /// new cell with fresh views is built on each call.
        /// </summary>
        private ViewCell CreateOrderItemCell()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 8, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(80) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1) }
                }
            };

            var countLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetColorResource("OnSurfaceColor")
            };
            countLabel.SetBinding(Label.TextProperty, "Count");
            Grid.SetColumn(countLabel, 0);
            grid.Children.Add(countLabel);

            var nameLabel = new Label
            {
                TextColor = GetColorResource("OnSurfaceColor")
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            Grid.SetColumn(nameLabel, 1);
            grid.Children.Add(nameLabel);

            var priceSpan = new Span
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14
            };
            // Price is shown with two decimals, so 12.5 appears as "12.50". The fixed " PLN" span
            // follows in a smaller font.
            priceSpan.SetBinding(Span.TextProperty, new Binding("Price", stringFormat: "{0:0.00}"));

            var currencySpan = new Span
            {
                FontSize = 12,
                Text = " PLN"
            };

            var formattedPrice = new FormattedString();
            formattedPrice.Spans.Add(priceSpan);
            formattedPrice.Spans.Add(currencySpan);

            var priceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FormattedText = formattedPrice
            };
            Grid.SetColumn(priceLabel, 2);
            grid.Children.Add(priceLabel);

            var separator = new BoxView
            {
                HeightRequest = 1,
                Opacity = 0.13,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Color = Color.Black
            };
            // The separator goes in the 1-unit third row and spans all three columns, so it draws
            // one line under the whole item.
            Grid.SetRow(separator, 2);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            grid.Children.Add(separator);

            var additionsLabel = new Label
            {
                TextColor = GetColorResource("CaptionColor")
            };
            additionsLabel.SetBinding(Label.TextProperty, "AdditionsLabel");
            Grid.SetRow(additionsLabel, 1);
            Grid.SetColumn(additionsLabel, 1);
            grid.Children.Add(additionsLabel);

            return new ViewCell { View = grid };
        }

        private Color GetColorResource(string key)
        {
            // A key in the page's own resources overrides the application-wide one. The cast
            // assumes the stored value is a Color.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            // The dictionary indexer throws if the key is missing here as well.
            return (Color)Application.Current.Resources[key];
        }
    }
}
