/*
 * Builds the order detail page in code and binds it to a new view model. Header and footer stack
 * layouts become the header and footer of a list of ordered dishes. The header holds the date,
 * status, wait time and delivery and payment methods. The footer holds the costs, the sum and a
 * pay button. A busy indicator shares the list's grid cell, and static helpers build the repeated
 * parts.
 */
using System;

using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using PelviTro.Controls;
using PelviTro.Converters;

namespace VirtualWaiter.Views
{
    public partial class OrderDetailPage : ContentPage
    {
        /// <summary>
        /// Serves both as the page's binding context and as the explicit source of the pay command
        /// binding.
        /// </summary>
        private OrderDetailViewModel viewModel;

        private void InitializeComponent()
        {
            viewModel = new OrderDetailViewModel();

            var iconWithTextStyle = new Style(typeof(IconWithText));
            iconWithTextStyle.Setters.Add(new Setter { Property = IconWithText.IconSizeProperty, Value = 24d });
            iconWithTextStyle.Setters.Add(new Setter { Property = IconWithText.TextColorProperty, Value = FromApplicationResources("OnSurfaceColor") });
            iconWithTextStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            iconWithTextStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 16, 0, 0) });
            iconWithTextStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            iconWithTextStyle.Setters.Add(new Setter { Property = IconWithText.SpacingProperty, Value = 16d });
            iconWithTextStyle.Setters.Add(new Setter { Property = IconWithText.FontSizeProperty, Value = 16d });
            iconWithTextStyle.Setters.Add(new Setter { Property = IconWithText.IconFillProperty, Value = FromApplicationResources("PrimaryColor") });

            Resources = new ResourceDictionary
            {
                { "stringToBool", new StringToBoolConverter { EqualityValue = false, Text = "" } },
                { "boolToNeg", new BoolToNegationConverter() },
                { "IconWithText", iconWithTextStyle }
            };

            SetDynamicResource(TitleProperty, "order");
            BindingContext = viewModel;

            // Header: order information
            var header = new StackLayout();

            var dateIcon = CreateIconWithText("date.svg", iconWithTextStyle);
            dateIcon.SetDynamicResource(IconWithText.TextProperty, "dateOfOrder");
            header.Children.Add(dateIcon);

            var dateLabel = new Label { TextColor = (Color)FromApplicationResources("OnSurfaceColor") };
            dateLabel.SetBinding(Label.TextProperty, "Date");
            header.Children.Add(dateLabel);

            var statusIcon = CreateIconWithText("statusOfOrder.svg", iconWithTextStyle);
            statusIcon.SetDynamicResource(IconWithText.TextProperty, "statusOfOrder");
            header.Children.Add(statusIcon);

            var statusLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, "StatusText");
            statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
            statusLayout.Children.Add(statusLabel);
            var unpaidLabel = new Label
            {
                Margin = new Thickness(16, 0),
                TextColor = (Color)FromApplicationResources("ErrorColor")
            };
            unpaidLabel.SetBinding(VisualElement.IsVisibleProperty, "PayVisible");
            unpaidLabel.SetDynamicResource(Label.TextProperty, "unpaid");
            statusLayout.Children.Add(unpaidLabel);
            header.Children.Add(statusLayout);

            var waitTimeIcon = CreateIconWithText("clock.svg", iconWithTextStyle);
            waitTimeIcon.SetBinding(VisualElement.IsVisibleProperty, "IsAccepted");
            waitTimeIcon.SetDynamicResource(IconWithText.TextProperty, "deliveryTime");
            header.Children.Add(waitTimeIcon);

            var waitTimeLabel = new Label();
            waitTimeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsAccepted");
            waitTimeLabel.SetBinding(Label.TextProperty, "WaitTime");
            header.Children.Add(waitTimeLabel);

            var deliveryMethodIcon = CreateIconWithText("truck_loading.svg", iconWithTextStyle);
            deliveryMethodIcon.SetDynamicResource(IconWithText.TextProperty, "deliveryMethod");
            header.Children.Add(deliveryMethodIcon);

            var deliveryMethodRadio = CreateCheckedRadioButton();
            deliveryMethodRadio.SetBinding(RadioButton.ContentProperty, "DeliveryMethodName");
            header.Children.Add(deliveryMethodRadio);

            var paymentMethodIcon = CreateIconWithText("cart_arrow_down.svg", iconWithTextStyle);
            paymentMethodIcon.SetDynamicResource(IconWithText.TextProperty, "paymentMethod");
            header.Children.Add(paymentMethodIcon);

            var paymentMethodRadio = CreateCheckedRadioButton();
            paymentMethodRadio.SetBinding(RadioButton.ContentProperty, "PaidType");
            header.Children.Add(paymentMethodRadio);

            var productsIcon = CreateIconWithText("clipboard_list.svg", iconWithTextStyle);
            productsIcon.SetDynamicResource(IconWithText.TextProperty, "products");
            header.Children.Add(productsIcon);

            // Footer: costs and payment
            var footer = new StackLayout
            {
                Margin = new Thickness(0, 16),
                Spacing = 0
            };

            var deliveryCostLabel = CreateAmountLabel();
            deliveryCostLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDeliveryCostVisible");
            var deliveryCostText = new FormattedString();
            deliveryCostText.Spans.Add(CreateResourceSpan("deliveryCost"));
            deliveryCostText.Spans.Add(new Span { Text = " " });
            deliveryCostText.Spans.Add(CreateAmountSpan("DeliveryCost", "{0:0.00}", 14));
            deliveryCostText.Spans.Add(CreateCurrencySpan(12));
            deliveryCostLabel.FormattedText = deliveryCostText;
            footer.Children.Add(deliveryCostLabel);

            var tipLabel = CreateAmountLabel();
            var tipText = new FormattedString();
            tipText.Spans.Add(new Span { Text = "Napiwek:" });
            tipText.Spans.Add(new Span { Text = " " });
            tipText.Spans.Add(CreateAmountSpan("Tip", null, 14));
            tipText.Spans.Add(CreateCurrencySpan(12));
            tipLabel.FormattedText = tipText;
            footer.Children.Add(tipLabel);

            var pointsLabel = CreateAmountLabel();
            pointsLabel.SetBinding(VisualElement.IsVisibleProperty, "PointsVisible");
            var pointsText = new FormattedString();
            pointsText.Spans.Add(new Span { Text = "Wykorzystane punkty:" });
            pointsText.Spans.Add(new Span { Text = " " });
            pointsText.Spans.Add(CreateAmountSpan("Points", null, 14));
            pointsLabel.FormattedText = pointsText;
            footer.Children.Add(pointsLabel);

            var serviceChargeLabel = CreateAmountLabel();
            serviceChargeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsServiceChargeVisible");
            var serviceChargeText = new FormattedString();
            serviceChargeText.Spans.Add(CreateResourceSpan("serviceCharge"));
            serviceChargeText.Spans.Add(new Span { Text = " " });
            serviceChargeText.Spans.Add(CreateAmountSpan("ServiceCharge", "{0:0.00}", 14));
            serviceChargeText.Spans.Add(CreateCurrencySpan(12));
            serviceChargeLabel.FormattedText = serviceChargeText;
            footer.Children.Add(serviceChargeLabel);

            var packageCostLabel = CreateAmountLabel();
            packageCostLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPackageCostVisible");
            var packageCostText = new FormattedString();
            packageCostText.Spans.Add(CreateResourceSpan("packageCost"));
            packageCostText.Spans.Add(new Span { Text = " " });
            packageCostText.Spans.Add(CreateAmountSpan("PackageCost", "{0:0.00}", 14));
            packageCostText.Spans.Add(CreateCurrencySpan(12));
            packageCostLabel.FormattedText = packageCostText;
            footer.Children.Add(packageCostLabel);

            var sumLabel = CreateAmountLabel();
            var sumText = new FormattedString();
            var sumCaption = CreateResourceSpan("sum");
            sumCaption.FontSize = 16;
            sumText.Spans.Add(sumCaption);
            sumText.Spans.Add(new Span { Text = " " });
            sumText.Spans.Add(CreateAmountSpan("SummaryPrice", "{0:0.00}", 16));
            sumText.Spans.Add(CreateCurrencySpan(13));
            sumLabel.FormattedText = sumText;
            footer.Children.Add(sumLabel);

            var payButton = new Button
            {
                Margin = new Thickness(0, 16, 0, 8),
                BackgroundColor = (Color)FromApplicationResources("SecondaryColor"),
                CornerRadius = 18,
                TextColor = (Color)FromApplicationResources("OnSecondaryColor"),
                Visual = VisualMarker.Material
            };
            payButton.SetBinding(Button.CommandProperty, new Binding("GoToPaymentCommand", source: viewModel));
            payButton.SetBinding(Button.CommandParameterProperty, "Id");
            payButton.SetBinding(VisualElement.IsVisibleProperty, "PayVisible");
            payButton.SetDynamicResource(Button.TextProperty, "pay");
            footer.Children.Add(payButton);

            var orderedDishesList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Header = header,
                ItemTemplate = new DataTemplate(new OrderListTemplate { page = this }.LoadDataTemplate),
                Footer = footer
            };
            orderedDishesList.SetBinding(ListView.ItemsSourceProperty, "OrderedDishes");

            var busyIndicator = new ActivityIndicator
            {
                HeightRequest = 56,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                Visual = VisualMarker.Material,
                Color = (Color)FromApplicationResources("AccentColor")
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var grid = new Grid { Margin = new Thickness(16, 0, 16, 0) };
            grid.Children.Add(orderedDishesList);
            grid.Children.Add(busyIndicator);

            Content = grid;
        }

        private static object FromApplicationResources(string key)
        {
            return Application.Current.Resources[key];
        }

        private static IconWithText CreateIconWithText(string iconSource, Style style)
        {
            var iconWithText = new IconWithText();
            iconWithText.SetValue(IconWithText.IconSourceProperty, iconSource);
            iconWithText.IsClickable = false;
            iconWithText.Style = style;
            return iconWithText;
        }

        /// <summary>
        /// Checked and input-transparent, so it only shows the bound name as the chosen option and
        /// cannot be toggled.
        /// </summary>
        private static RadioButton CreateCheckedRadioButton()
        {
            return new RadioButton
            {
                FontSize = 14,
                InputTransparent = true,
                IsChecked = true
            };
        }

        private static Label CreateAmountLabel()
        {
            return new Label
            {
                Margin = new Thickness(0, 0, 0, 16),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End
            };
        }

        private static Span CreateResourceSpan(string key)
        {
            var span = new Span();
            span.SetDynamicResource(Span.TextProperty, key);
            return span;
        }

        /// <summary>
        /// A null format shows the bound value as is, while "{0:0.00}" renders 12.5 as "12.50".
        /// </summary>
        private static Span CreateAmountSpan(string path, string stringFormat, double fontSize)
        {
            var span = new Span
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = fontSize
            };
            span.SetBinding(Span.TextProperty, new Binding(path, stringFormat: stringFormat));
            return span;
        }

        private static Span CreateCurrencySpan(double fontSize)
        {
            return new Span
            {
                FontSize = fontSize,
                Text = " PLN"
            };
        }
    }
}
