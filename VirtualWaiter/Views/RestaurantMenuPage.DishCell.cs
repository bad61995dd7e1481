/*
 * Builds in code the list cell for one dish in the restaurant menu: a two-column grid with the
 * dish image on the left, name, description and price on the right, and a thin separator
 * underneath. Every visual value is bound by property name to the cell's binding context, so the
 * cell assumes items exposing ImageSource, Name, Description, ActivePromotion, OldPrice and Price.
 * Colours and the visibility converter come from GetResource, which checks the page's resources
 * before the application's.
 */
using System;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Models;
using System.Collections.Concurrent;
using VirtualWaiter.Helpers;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using PelviTro.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlFilePath("Views\\RestaurantMenuPage.xaml")]
    public partial class RestaurantMenuPage : ContentPage
    {        
        /// <summary>
        /// Page resources take precedence, so a key defined on both levels resolves to the page's
        /// value; a key found in neither is left to the application dictionary's indexer to report.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private ViewCell CreateMenuItemCell()
        {
            // The first row is a fixed 116 units and the image column a fixed 112, so every row
            // has the same minimum height. The Auto row lets long details push the cell taller,
            // and the 1-unit row holds the separator.
            var grid = new Grid
            {
                Margin = new Thickness(16, 0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(112, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(116, GridUnitType.Absolute) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) }
                }
            };

            // With 16 units of top and bottom margin in the 116-unit row, the image gets 84 units
            // of height by 112 of width. AspectFill crops it to that box, and downsampling decodes
            // it at view size rather than at full resolution.
            var image = new CachedImage
            {
                Margin = new Thickness(0, 16, 0, 16),
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                LoadingDelay = 1,
                LoadingPlaceholder = ImageSource.FromFile("loading_image.jpg")
            };
            image.SetBinding(CachedImage.SourceProperty, "ImageSource");
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, 0);
            grid.Children.Add(image);

            var separator = new BoxView
            {
                Opacity = 0.12,
                Color = Color.Black
            };
            Grid.SetRow(separator, 2);
            Grid.SetColumn(separator, 0);
            // Spanning both columns runs the line under the image and the text, inset only by the
            // grid's 16-unit side margin.
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            var details = new StackLayout
            {
                Margin = new Thickness(16, 16, 0, 16),
                Spacing = 4
            };
            Grid.SetRow(details, 0);
            // Spanning rows 0 and 1 lets the text start beside the image and continue into the
            // Auto row when it is taller than 116.
            Grid.SetRowSpan(details, 2);
            Grid.SetColumn(details, 1);

            var nameLabel = new Label
            {
                FontSize = 16,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                TextColor = (Color)GetResource("OnSurfaceColor")
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            details.Children.Add(nameLabel);

            var descriptionLabel = new Label
            {
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                TextColor = (Color)GetResource("CaptionColor")
            };
            // The converter registered as stringToBool decides from the Description value whether
            // the label takes space at all.
            descriptionLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Description", converter: (IValueConverter)GetResource("stringToBool")));
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            details.Children.Add(descriptionLabel);

            var priceRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var saleIcon = new SvgIcon
            {
                HeightRequest = 18,
                Source = ImageSource.FromFile("sale.svg"),
                WidthRequest = 18
            };
            saleIcon.SetValue(SvgIcon.IconFillProperty, Color.Gold);
            // The icon and the struck-through old price share the ActivePromotion flag, so both
            // appear or hide together.
            saleIcon.SetBinding(VisualElement.IsVisibleProperty, "ActivePromotion");
            priceRow.Children.Add(saleIcon);

            var oldPriceLabel = new Label
            {
                FontSize = 14,
                TextColor = (Color)GetResource("DisabledColor"),
                TextDecorations = TextDecorations.Strikethrough,
                VerticalTextAlignment = TextAlignment.End
            };
            oldPriceLabel.SetBinding(VisualElement.IsVisibleProperty, "ActivePromotion");
            // The 0.00 format always shows two decimals, for example 12.5 becomes 12.50. The
            // decimal separator follows the current culture.
            oldPriceLabel.SetBinding(Label.TextProperty, new Binding("OldPrice", stringFormat: "{0:0.00}"));
            priceRow.Children.Add(oldPriceLabel);

            var priceSpan = new Span
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                TextColor = (Color)GetResource("OnSurfaceColor")
            };
            priceSpan.SetBinding(Span.TextProperty, new Binding("Price", stringFormat: "{0:0.00}"));

            var currencySpan = new Span
            {
                FontSize = 13,
                Text = " PLN",
                TextColor = (Color)GetResource("OnSurfaceColor")
            };

            // Two spans keep the bold bound price and the smaller fixed currency suffix on one
            // line.
            var priceLabel = new Label
            {
                MaxLines = 1,
                FormattedText = new FormattedString
                {
                    Spans = { priceSpan, currencySpan }
                }
            };
            priceRow.Children.Add(priceLabel);

            details.Children.Add(priceRow);
            grid.Children.Add(details);

            return new ViewCell { View = grid };
        }
    }
}
