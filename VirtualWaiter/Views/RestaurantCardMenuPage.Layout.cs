/*
 * Builds the restaurant menu page in code: a search bar, tab and category strips, a dish list,
 * floating switch and cart buttons, and empty-state and busy overlays, all in one grid bound to a
 * new view model.
 */
using PancakeView = Xamarin.Forms.PancakeView.PancakeView;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.ViewModels;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantCardMenuPage : ContentPage
    {
        private RestaurantCardMenuPage RestaurantMenu;
        /// <summary>
        /// Created in InitializeComponent and set as the BindingContext, so every string binding
        /// path on the page resolves against it.
        /// </summary>
        private RestaurantCardMenuViewModel viewModel;
        private PelviTro.Controls.CustomSearchBar SzukajDania;
        private CollectionView Zakladki;
        private CollectionView Kategorie;
        private ListView ListTest;
        private PelviTro.Controls.SvgButton switchButton;
        private PelviTro.Controls.SvgButton shoppingCart;
        private NeedSelectRestaurantView needSelectRestaurantView;

        /// <summary>
        /// Grid rows are 50, 50, 45, 0, star, 0, 0 and 8 high; the dish list spans rows 4 to 6, and
        /// the buttons and overlays share row 4.
        /// </summary>
        private void InitializeComponent()
        {
            var primaryColor = (Color)Application.Current.Resources["StaticPrimaryColor"];

            RestaurantMenu = this;
            viewModel = new RestaurantCardMenuViewModel();
            SzukajDania = new PelviTro.Controls.CustomSearchBar();
            Zakladki = new CollectionView();
            Kategorie = new CollectionView();
            ListTest = new ListView(ListViewCachingStrategy.RecycleElement);
            switchButton = new PelviTro.Controls.SvgButton();
            shoppingCart = new PelviTro.Controls.SvgButton();
            needSelectRestaurantView = new NeedSelectRestaurantView();

            // Page
            this.SetBinding(TitleProperty, "RestaurantName");
            Shell.SetNavBarHasShadow(this, false);
            Style = (Style)Application.Current.Resources["PageStyle"];
            BindingContext = viewModel;

            // Resources
            Resources.Add("stringToBool", new PelviTro.Converters.StringToBoolConverter
            {
                EqualityValue = false,
                Text = ""
            });
            Resources.Add("boolToColor", new PelviTro.Converters.BoolToColorConverter
            {
                FalseColor = (Color)Application.Current.Resources["Disabled"],
                TrueColor = Color.Gray
            });
            Resources.Add("boolToColorTags", new PelviTro.Converters.BoolToColorConverter
            {
                FalseColor = Color.White,
                TrueColor = primaryColor
            });

            var indicatorStyles = new ResourceDictionary();
            var activeIndicator = new Style(typeof(Frame));
            activeIndicator.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = primaryColor });
            indicatorStyles.Add("ActiveIndicator", activeIndicator);
            var inactiveIndicator = new Style(typeof(Frame));
            inactiveIndicator.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            inactiveIndicator.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = primaryColor });
            indicatorStyles.Add("InactiveIndicator", inactiveIndicator);
            Resources.Add(indicatorStyles);

            // Main grid
            var mainGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });

            // Search
            var searchLayout = new StackLayout { BackgroundColor = primaryColor };
            var searchFrame = new Frame
            {
                CornerRadius = 10,
                Margin = new Thickness(32, 4, 32, 4),
                Padding = new Thickness(0),
                BackgroundColor = Color.White
            };
            SzukajDania.Placeholder = "Szukaj dania...";
            SzukajDania.TextChanged += CustomSearchBar_TextChanged;
            searchFrame.Content = SzukajDania;
            searchLayout.Children.Add(searchFrame);
            mainGrid.Children.Add(searchLayout);

            // Tabs
            Grid.SetRow(Zakladki, 1);
            Zakladki.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            Zakladki.ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems;
            Zakladki.SetBinding(ItemsView.ItemsSourceProperty, "TabsNames");
            Zakladki.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
            Zakladki.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("TabName", BindingMode.TwoWay));
            Zakladki.SelectionMode = SelectionMode.Single;
            Zakladki.BackgroundColor = primaryColor;
            Zakladki.SelectionChanged += Zakladki_SelectionChanged;
            Zakladki.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            Zakladki.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
            Zakladki.ItemTemplate = CreateChipTemplate();
            mainGrid.Children.Add(Zakladki);

            // Categories
            Grid.SetRow(Kategorie, 2);
            Kategorie.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            Kategorie.ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems;
            Kategorie.SetBinding(ItemsView.ItemsSourceProperty, "FoodCategories");
            Kategorie.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
            Kategorie.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("FoodCategorie", BindingMode.TwoWay));
            Kategorie.SelectionMode = SelectionMode.Single;
            Kategorie.SelectionChanged += Kategorie_SelectionChanged;
            Kategorie.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            Kategorie.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
            Kategorie.ItemTemplate = CreateCategoryTabTemplate();
            mainGrid.Children.Add(Kategorie);

            // Dishes
            Grid.SetRow(ListTest, 4);
            Grid.SetRowSpan(ListTest, 3);
            ListTest.HasUnevenRows = true;
            ListTest.ItemTapped += ListTest_ItemTapped;
            ListTest.SetBinding(ListView.ItemsSourceProperty, "ListOfDishesForCurrentCategory");
            ListTest.ItemTemplate = CreateMenuItemTemplate();
            mainGrid.Children.Add(ListTest);

            // View switch button
            var switchPancake = new PancakeView
            {
                CornerRadius = new CornerRadius(25),
                IsVisible = false,
                Padding = new Thickness(0),
                Margin = new Thickness(8, 0, 0, 0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = primaryColor
            };
            Grid.SetRow(switchPancake, 4);
            var switchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            switchTap.Tapped += TapGestureRecognizer_Tapped;
            switchPancake.GestureRecognizers.Add(switchTap);
            switchButton.SetValue(PelviTro.Controls.SvgButton.AnimateProperty, true);
            switchButton.BackgroundColor = primaryColor;
            switchButton.SetValue(PelviTro.Controls.SvgButton.BadgeTranslationXProperty, 8d);
            switchButton.SetValue(PelviTro.Controls.SvgButton.BadgeTranslationYProperty, -8d);
            switchButton.SetValue(PelviTro.Controls.SvgButton.CheckedProperty, false);
            switchButton.SetValue(PelviTro.Controls.SvgButton.CheckedImageProperty, ImageSource.FromFile("card.svg"));
            switchButton.SetValue(PelviTro.Controls.SvgButton.UnCheckedImageProperty, ImageSource.FromFile("list.svg"));
            switchButton.HeightRequest = 48;
            switchButton.HorizontalOptions = LayoutOptions.Center;
            switchButton.InputTransparent = true;
            switchButton.SetValue(PelviTro.Controls.SvgButton.IconFillProperty, Color.White);
            switchButton.SetValue(PelviTro.Controls.SvgButton.TapAnimationColorProperty, Color.LightGray);
            switchButton.VerticalOptions = LayoutOptions.Center;
            switchButton.SetValue(Frame.CornerRadiusProperty, 24f);
            switchButton.WidthRequest = 48;
            switchPancake.Content = switchButton;
            mainGrid.Children.Add(switchPancake);

            // Shopping cart button
            var cartPancake = new PancakeView
            {
                CornerRadius = new CornerRadius(25),
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 8, 0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = primaryColor
            };
            Grid.SetRow(cartPancake, 4);
            shoppingCart.SetValue(PelviTro.Controls.SvgButton.AnimateProperty, true);
            shoppingCart.BackgroundColor = primaryColor;
            shoppingCart.SetValue(PelviTro.Controls.SvgButton.BadgeTranslationXProperty, 8d);
            shoppingCart.SetValue(PelviTro.Controls.SvgButton.BadgeTranslationYProperty, -8d);
            shoppingCart.SetValue(PelviTro.Controls.SvgButton.CheckedProperty, false);
            shoppingCart.SetValue(PelviTro.Controls.SvgButton.CheckedImageProperty, ImageSource.FromFile("cart.svg"));
            shoppingCart.SetBinding(PelviTro.Controls.CommandFrame.CommandProperty, "GoToKoszykCommand");
            shoppingCart.SetValue(PelviTro.Controls.CommandFrame.CommandParameterProperty, "shoppingCard");
            shoppingCart.HeightRequest = 48;
            shoppingCart.HorizontalOptions = LayoutOptions.Center;
            shoppingCart.SetValue(PelviTro.Controls.SvgButton.IconFillProperty, Color.White);
            shoppingCart.SetValue(PelviTro.Controls.SvgButton.TapAnimationColorProperty, Color.LightGray);
            shoppingCart.SetValue(PelviTro.Controls.SvgButton.UnCheckedImageProperty, ImageSource.FromFile("cart.svg"));
            shoppingCart.VerticalOptions = LayoutOptions.Center;
            shoppingCart.SetValue(Frame.CornerRadiusProperty, 24f);
            shoppingCart.WidthRequest = 48;
            cartPancake.Content = shoppingCart;
            mainGrid.Children.Add(cartPancake);

            // Empty list
            var emptyLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            emptyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsListEmpty");
            Grid.SetRow(emptyLayout, 4);
            var emptyLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            emptyLabel.SetDynamicResource(Label.TextProperty, "emptyRestaurantList");
            emptyLayout.Children.Add(emptyLabel);
            var refreshButton = new Button
            {
                BackgroundColor = (Color)Application.Current.Resources["SuccessColor"],
                CornerRadius = 18,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Odśwież",
                TextColor = Color.White,
                Visual = VisualMarker.Material
            };
            refreshButton.SetBinding(Button.CommandProperty, "RefreshCommand");
            emptyLayout.Children.Add(refreshButton);
            mainGrid.Children.Add(emptyLayout);

            // Bottom bar
            var bottomGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(bottomGrid, 6);
            bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.Children.Add(bottomGrid);

            // Busy indicator
            var busyIndicator = new ActivityIndicator
            {
                HeightRequest = 56,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                Visual = VisualMarker.Material,
                Color = primaryColor
            };
            Grid.SetRow(busyIndicator, 4);
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            mainGrid.Children.Add(busyIndicator);

            mainGrid.Children.Add(needSelectRestaurantView);

            Content = mainGrid;
        }
    }
}
