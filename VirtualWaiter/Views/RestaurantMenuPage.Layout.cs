/*
 * Builds the menu page in code: title bar, grouped dish list with category stepping, empty
 * message, cart button and busy indicator, all bound to one view model.
 */
using VirtualWaiter.Controls;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using PelviTro.Controls;
using PelviTro.Converters;

namespace VirtualWaiter.Views
{
    public partial class RestaurantMenuPage : ContentPage
    {
        private RestaurantMenuViewModel viewModel;
        private SvgButton orderList;
        private CommandListView listView;
        private SvgButton shoppingCart;
        private NeedSelectRestaurantView needSelectRestaurantView;

        /// <summary>
        /// The view model is created and set as BindingContext before any control exists, so every
        /// binding path below resolves against it.
        /// </summary>
        private void InitializeComponent()
        {
            T Resource<T>(string key) => (T)Application.Current.Resources[key];

            viewModel = new RestaurantMenuViewModel();

            Style = Resource<Style>("PageStyle");
            BindingContext = viewModel;

            var stringToBool = new StringToBoolConverter
            {
                EqualityValue = false,
                Text = ""
            };
            Resources.Add("stringToBool", stringToBool);

            var boolToColor = new BoolToColorConverter
            {
                FalseColor = Resource<Color>("Disabled"),
                TrueColor = Color.Gray
            };
            Resources.Add("boolToColor", boolToColor);

            // Title bar
            var titleGrid = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(64) });

            var restaurantNameLabel = new Label
            {
                FontSize = 20,
                TextColor = Resource<Color>("PageTitleColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            restaurantNameLabel.SetBinding(Label.TextProperty, "RestaurantName");
            Grid.SetRow(restaurantNameLabel, 0);
            Grid.SetColumn(restaurantNameLabel, 0);
            titleGrid.Children.Add(restaurantNameLabel);

            orderList = new SvgButton
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 48,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 48
            };
            Grid.SetRow(orderList, 0);
            Grid.SetColumn(orderList, 2);
            orderList.SetValue(SvgButton.AnimateProperty, true);
            orderList.SetValue(SvgButton.BadgeTranslationXProperty, 8d);
            orderList.SetValue(SvgButton.BadgeTranslationYProperty, -8d);
            orderList.SetValue(SvgButton.CheckedProperty, false);
            orderList.SetValue(SvgButton.CheckedImageProperty, ImageSource.FromFile("orders_outline.svg"));
            orderList.SetBinding(CommandFrame.CommandProperty, "GoToAsyncCommand");
            orderList.SetValue(CommandFrame.CommandParameterProperty, "orders");
            orderList.IconFill = Resource<Color>("BackButtonColor");
            orderList.SetValue(SvgButton.TapAnimationColorProperty, Color.LightGray);
            orderList.SetValue(SvgButton.UnCheckedImageProperty, ImageSource.FromFile("orders_outline.svg"));
            orderList.SetValue(SvgButton.WaveCornerRadiusProperty, 24d);
            titleGrid.Children.Add(orderList);

            Shell.SetTitleView(this, titleGrid);

            // Dish list
            var mainGrid = new Grid();

            listView = new CommandListView
            {
                Margin = new Thickness(0),
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always
            };
            listView.SetBinding(CommandListView.ItemTappedCommandProperty, "GoToDetailCommand");
            listView.SetBinding(ListView.ItemsSourceProperty, "DishGroups");

            // Category navigation header
            var headerGrid = new Grid
            {
                Margin = new Thickness(16, 8, 16, 0),
                ColumnSpacing = 8
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) });

            var previousButton = new TextButton
            {
                BackgroundColor = Resource<Color>("SurfaceColor"),
                BorderWidth = 1,
                CommandParameter = "-1",
                CornerRadius = 4,
                HeightRequest = 36,
                Text = "‹",
                TextColor = Resource<Color>("OnSurfaceColor"),
                VerticalOptions = LayoutOptions.Center,
                Visual = VisualMarker.Material
            };
            Grid.SetRow(previousButton, 0);
            Grid.SetColumn(previousButton, 0);
            previousButton.SetBinding(Button.BorderColorProperty, new Binding("IsPreviousEnabled", converter: boolToColor));
            previousButton.SetBinding(Button.CommandProperty, "ChangeCurrentCategoryIndexCommand");
            previousButton.SetBinding(VisualElement.IsEnabledProperty, "IsPreviousEnabled");
            headerGrid.Children.Add(previousButton);

            var categoryFrame = new Frame
            {
                Margin = new Thickness(0, 6),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Gray,
                CornerRadius = 4,
                HasShadow = false
            };
            Grid.SetRow(categoryFrame, 0);
            Grid.SetColumn(categoryFrame, 1);

            var categoryGrid = new Grid { ColumnSpacing = 0 };
            categoryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            categoryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            var categoryPicker = new BorderlessPicker
            {
                Margin = new Thickness(16, -4, 16, -4),
                FontSize = 16,
                ItemDisplayBinding = new Binding("Name"),
                TextColor = Resource<Color>("OnSurfaceColor"),
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(categoryPicker, 0);
            Grid.SetColumnSpan(categoryPicker, 2);
            categoryPicker.SetBinding(BorderlessPicker.IndexChangedCommandProperty, "ChangeCurrentCategoryIndexCommand");
            categoryPicker.SetBinding(Picker.ItemsSourceProperty, "FoodCategories");
            categoryPicker.SetBinding(Picker.SelectedIndexProperty, "CurrentCategoryIndex");
            categoryGrid.Children.Add(categoryPicker);

            var dropDownIcon = new SvgIcon
            {
                Margin = new Thickness(0, 0, 4, 0),
                IconFill = Resource<Color>("IconColor"),
                InputTransparent = true,
                IsClickable = false
            };
            Grid.SetColumn(dropDownIcon, 1);
            dropDownIcon.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, ImageSource.FromFile("menu_down.svg"));
            categoryGrid.Children.Add(dropDownIcon);

            categoryFrame.Content = categoryGrid;
            headerGrid.Children.Add(categoryFrame);

            var nextButton = new TextButton
            {
                BackgroundColor = Resource<Color>("SurfaceColor"),
                BorderWidth = 1,
                CommandParameter = "1",
                CornerRadius = 4,
                HeightRequest = 36,
                Text = "›",
                TextColor = Resource<Color>("OnSurfaceColor"),
                VerticalOptions = LayoutOptions.Center,
                Visual = VisualMarker.Material
            };
            Grid.SetRow(nextButton, 0);
            Grid.SetColumn(nextButton, 2);
            nextButton.SetBinding(Button.BorderColorProperty, new Binding("IsNextEnabled", converter: boolToColor));
            nextButton.SetBinding(Button.CommandProperty, "ChangeCurrentCategoryIndexCommand");
            nextButton.SetBinding(VisualElement.IsEnabledProperty, "IsNextEnabled");
            headerGrid.Children.Add(nextButton);

            listView.Header = new ContentView { Content = headerGrid };
            listView.GroupHeaderTemplate = CreateHeaderTemplate();
            listView.ItemTemplate = new DataTemplate(CreateMenuItemCell);
            mainGrid.Children.Add(listView);

            // Empty list message
            var emptyLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            emptyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsListEmpty");

            var emptyLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            emptyLabel.SetDynamicResource(Label.TextProperty, "emptyRestaurantList");
            emptyLayout.Children.Add(emptyLabel);

            var refreshButton = new Button
            {
                BackgroundColor = Resource<Color>("SuccessColor"),
                CornerRadius = 18,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Odśwież",
                TextColor = Color.White,
                Visual = VisualMarker.Material
            };
            refreshButton.SetBinding(Button.CommandProperty, "RefreshCommand");
            emptyLayout.Children.Add(refreshButton);
            mainGrid.Children.Add(emptyLayout);

            // Shopping cart button
            shoppingCart = new SvgButton
            {
                Margin = new Thickness(0, 0, 8, 8),
                BackgroundColor = Resource<Color>("AccentColor"),
                HeightRequest = 56,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 56
            };
            shoppingCart.SetValue(SvgButton.AnimateProperty, true);
            shoppingCart.SetValue(SvgButton.BadgeTranslationXProperty, 8d);
            shoppingCart.SetValue(SvgButton.BadgeTranslationYProperty, -8d);
            shoppingCart.SetValue(SvgButton.CheckedProperty, false);
            shoppingCart.SetValue(SvgButton.CheckedImageProperty, ImageSource.FromFile("cart.svg"));
            shoppingCart.SetBinding(CommandFrame.CommandProperty, "GoToAsyncCommand");
            shoppingCart.SetValue(CommandFrame.CommandParameterProperty, "shoppingCard");
            shoppingCart.IconFill = Resource<Color>("BackButtonColor");
            shoppingCart.SetValue(SvgButton.TapAnimationColorProperty, Color.LightGray);
            shoppingCart.SetValue(SvgButton.UnCheckedImageProperty, ImageSource.FromFile("cart.svg"));
            shoppingCart.SetValue(Frame.CornerRadiusProperty, 28f);
            mainGrid.Children.Add(shoppingCart);

            // Busy indicator
            var busyIndicator = new ActivityIndicator
            {
                HeightRequest = 56,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                Visual = VisualMarker.Material,
                Color = Resource<Color>("AccentColor")
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            mainGrid.Children.Add(busyIndicator);

            needSelectRestaurantView = new NeedSelectRestaurantView();
            mainGrid.Children.Add(needSelectRestaurantView);

            Content = mainGrid;
        }
    }
}
