/*
 * Builds the flyout header in code as a three-row grid: a logo beside a greeting area, a row of
 * login and registration buttons, and a thin white separator. Visibility of the greeting labels,
 * the framed header panel and the buttons is driven by the bound AreButtonsVisible value; the
 * frame reads it through the "boolToNeg" converter. Colors, styles and converters come from
 * FindResource, which checks this shell's resources before the application's. None of the bindings
 * name a source, so they resolve against whatever BindingContext the returned grid receives.
 */
using Xamarin.Forms;
using PelviTro.Controls;
using FFImageLoading.Forms;

namespace VirtualWaiter
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Creates a new element tree on every call, so each returned header is independent and
        /// carries no state from a previous one.
        /// </summary>
        private object LoadFlyoutHeader()
        {
            var header = new Grid
            {
                BackgroundColor = (Color)FindResource("PrimaryColor"),
                RowSpacing = 0
            };
            // Row heights: 128 matches the logo's HeightRequest, Auto sizes to the button row, and
            // 7 is the separator row.
            header.RowDefinitions.Add(new RowDefinition { Height = 128 });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            header.RowDefinitions.Add(new RowDefinition { Height = 7 });
            // A 128-wide first column makes the logo cell a 128 by 128 square; the second column
            // takes the remaining width.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = 128 });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var logo = new SvgIcon
            {
                HeightRequest = 128,
                InputTransparent = true,
                IsClickable = false
            };
            // Aspect and source are assigned through CachedImage's bindable properties, and the
            // "logo.svg" string is turned into an image source by FFImageLoading's converter.
            logo.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
            logo.SetValue(CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("logo.svg"));
            Grid.SetRow(logo, 0);
            Grid.SetColumn(logo, 0);
            header.Children.Add(logo);

            var welcomeLabel = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)FindResource("OnSecondaryColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            welcomeLabel.SetBinding(VisualElement.IsVisibleProperty, "AreButtonsVisible");
            welcomeLabel.SetBinding(Label.TextProperty, "WelcomeHeaderText");
            // The welcome label, the prompt label and the frame all share row 0, column 1 and
            // overlap there; their visibility bindings decide which of them is shown.
            Grid.SetRow(welcomeLabel, 0);
            Grid.SetColumn(welcomeLabel, 1);
            header.Children.Add(welcomeLabel);

            var promptLabel = new Label
            {
                Margin = new Thickness(0, 0, 16, 8),
                FontSize = 11,
                TextColor = (Color)FindResource("OnSecondaryColor"),
                VerticalTextAlignment = TextAlignment.End
            };
            promptLabel.SetBinding(VisualElement.IsVisibleProperty, "AreButtonsVisible");
            // A dynamic resource rather than a binding, so the text updates if the
            // "loginOrRegister" resource is replaced at runtime.
            promptLabel.SetDynamicResource(Label.TextProperty, "loginOrRegister");
            Grid.SetRow(promptLabel, 0);
            Grid.SetColumn(promptLabel, 1);
            header.Children.Add(promptLabel);

            var welcomeFrame = new Frame
            {
                Margin = new Thickness(0, 24, 16, 24),
                Padding = new Thickness(0),
                HasShadow = true,
                BackgroundColor = Color.Transparent,
                CornerRadius = 10f
            };
            // The frame binds to the same AreButtonsVisible value as the labels, but passes it
            // through the "boolToNeg" converter.
            welcomeFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreButtonsVisible", converter: (IValueConverter)FindResource("boolToNeg")));
            Grid.SetRow(welcomeFrame, 0);
            Grid.SetColumn(welcomeFrame, 1);

            var welcomePanel = new Grid
            {
                Style = (Style)FindResource("FloutItemStyle")
            };
            welcomePanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            welcomePanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The fixed 32-wide column matches the edit icon's 32 by 32 size, and the header text
            // fills the rest.
            welcomePanel.ColumnDefinitions.Add(new ColumnDefinition { Width = 32 });

            var headerText = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            headerText.SetBinding(Label.TextProperty, "WelcomeHeaderText");
            Grid.SetRow(headerText, 0);
            Grid.SetColumn(headerText, 0);
            welcomePanel.Children.Add(headerText);

            var editIcon = new SvgIcon
            {
                Margin = new Thickness(0, 0),
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IconFill = Color.White,
                IsClickable = true,
                WidthRequest = 32
            };
            editIcon.SetValue(CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("draw.svg"));
            // Unlike the logo, this icon is clickable, and tapping it runs
            // TapGestureRecognizer_Tapped.
            editIcon.Tapped += TapGestureRecognizer_Tapped;
            Grid.SetRow(editIcon, 0);
            Grid.SetColumn(editIcon, 1);
            welcomePanel.Children.Add(editIcon);

            welcomeFrame.Content = welcomePanel;
            header.Children.Add(welcomeFrame);

            var buttonsPanel = new StackLayout
            {
                Margin = new Thickness(16, 0, 16, 8),
                BackgroundColor = (Color)FindResource("PrimaryColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 16
            };
            buttonsPanel.SetBinding(VisualElement.IsVisibleProperty, "AreButtonsVisible");
            Grid.SetRow(buttonsPanel, 1);
            // The button row sits in row 1 and spans both columns, so it is not confined to the
            // 128-wide logo column.
            Grid.SetColumnSpan(buttonsPanel, 2);

            var loginButton = new Button
            {
                BackgroundColor = (Color)FindResource("NavigationIconSelected"),
                CommandParameter = "loginPanel",
                CornerRadius = 4,
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Logowanie",
                TextColor = (Color)FindResource("OnSurfaceColor"),
                Visual = VisualMarker.Material
            };
            // Both buttons bind to the same GoToAsyncCommand and differ only in CommandParameter,
            // which passes either "loginPanel" or "registration" to the command.
            loginButton.SetBinding(Button.CommandProperty, "GoToAsyncCommand");
            buttonsPanel.Children.Add(loginButton);

            var registerButton = new Button
            {
                BackgroundColor = (Color)FindResource("NavigationIconSelected"),
                CommandParameter = "registration",
                CornerRadius = 4,
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Rejestracja",
                TextColor = (Color)FindResource("OnSurfaceColor"),
                Visual = VisualMarker.Material
            };
            registerButton.SetBinding(Button.CommandProperty, "GoToAsyncCommand");
            buttonsPanel.Children.Add(registerButton);

            header.Children.Add(buttonsPanel);

            var separator = new BoxView
            {
                Color = Color.White,
                Margin = new Thickness(16, 4, 16, 0)
            };
            // In the 7-high row, the 4-unit top margin leaves the BoxView about 3 units tall,
            // which forms the visible line.
            Grid.SetRow(separator, 2);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            header.Children.Add(separator);

            return header;
        }

        private object FindResource(string key)
        {
            // The shell's own dictionary is checked first, so a key defined there overrides the
            // application-level entry with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Fallback lookup with the ResourceDictionary indexer, which throws
            // KeyNotFoundException when the key is absent; the casts made by the callers fail if
            // the stored value has a different type.
            return Application.Current.Resources[key];
        }
    }
}
