/*
 * Builds the shell in code: converters and styles, then flyout items whose visibility and subtitle
 * bind to a fresh navigation view model.
 */
using VirtualWaiter.Controls;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using PelviTro.Converters;

namespace VirtualWaiter
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Set by InitializeComponent, which also makes it the shell's BindingContext.
        /// </summary>
        private ShellNavigationViewModel viewModel;

        /// <summary>
        /// The menu item shows only while IsRestaurantSelected is true; benefits only while
        /// AreButtonsVisible is false.
        /// </summary>
        private void InitializeComponent()
        {
            viewModel = new ShellNavigationViewModel();

            var resources = new ResourceDictionary();
            var boolToNeg = new BoolToNegationConverter();
            resources.Add("boolToNeg", boolToNeg);
            resources.Add("isNullOrEmpty", new IsNullOrEmptyConverter { Negation = true });

            var menuStyle = new Style(typeof(Element)) { ApplyToDerivedTypes = true };
            menuStyle.Setters.Add(new Setter { Property = Shell.BackgroundColorProperty, Value = Color.White });
            menuStyle.Setters.Add(new Setter { Property = Shell.ForegroundColorProperty, Value = Application.Current.Resources["StaticPrimaryColor"] });
            menuStyle.Setters.Add(new Setter { Property = Shell.TitleColorProperty, Value = new DynamicResource("PageTitleColor") });
            menuStyle.Setters.Add(new Setter { Property = Shell.NavBarHasShadowProperty, Value = false });
            menuStyle.Setters.Add(new Setter { Property = Shell.DisabledColorProperty, Value = Color.Orange });
            menuStyle.Setters.Add(new Setter { Property = Shell.UnselectedColorProperty, Value = new DynamicResource("NavigationIconUnselected") });
            menuStyle.Setters.Add(new Setter { Property = Shell.TabBarBackgroundColorProperty, Value = new DynamicResource("StaticPrimaryColor") });
            menuStyle.Setters.Add(new Setter { Property = Shell.TabBarForegroundColorProperty, Value = new DynamicResource("OnPrimaryColor") });
            menuStyle.Setters.Add(new Setter { Property = Shell.TabBarUnselectedColorProperty, Value = new DynamicResource("NavigationIconUnselected") });
            menuStyle.Setters.Add(new Setter { Property = Shell.TabBarTitleColorProperty, Value = Color.White });
            resources.Add("MenuStyle", menuStyle);

            var baseStyle = new Style(typeof(Element)) { ApplyToDerivedTypes = true };
            baseStyle.Setters.Add(new Setter { Property = Shell.ForegroundColorProperty, Value = Color.White });
            baseStyle.Setters.Add(new Setter { Property = Shell.BackgroundColorProperty, Value = Application.Current.Resources["StaticPrimaryColor"] });
            baseStyle.Setters.Add(new Setter { Property = Shell.TitleColorProperty, Value = new DynamicResource("PageTitleColor") });
            baseStyle.Setters.Add(new Setter { Property = Shell.NavBarHasShadowProperty, Value = true });
            baseStyle.Setters.Add(new Setter { Property = Shell.DisabledColorProperty, Value = Color.Orange });
            baseStyle.Setters.Add(new Setter { Property = Shell.UnselectedColorProperty, Value = Color.Black });
            baseStyle.Setters.Add(new Setter { Property = Shell.TabBarBackgroundColorProperty, Value = new DynamicResource("StaticPrimaryColor") });
            baseStyle.Setters.Add(new Setter { Property = Shell.TabBarForegroundColorProperty, Value = new DynamicResource("OnPrimaryColor") });
            baseStyle.Setters.Add(new Setter { Property = Shell.TabBarUnselectedColorProperty, Value = Color.Black });
            baseStyle.Setters.Add(new Setter { Property = Shell.TabBarTitleColorProperty, Value = Color.White });
            resources.Add("BaseStyle", baseStyle);

            resources.Add(new Style(typeof(TabBar)) { BasedOn = baseStyle });
            resources.Add(new Style(typeof(FlyoutItem)) { BasedOn = baseStyle });
            resources.Add(new Style(typeof(MyFlyoutItem)) { BasedOn = baseStyle });
            resources.Add(new Style(typeof(Tab)) { BasedOn = baseStyle });

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState { Name = "Normal" });
            var selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#1F004048") });
            commonStates.States.Add(selectedState);
            var stateGroups = new VisualStateGroupList { commonStates };
            var flyoutItemStyle = new Style(typeof(Grid));
            flyoutItemStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = stateGroups });
            resources.Add("FloutItemStyle", flyoutItemStyle);

            Resources = resources;
            FlyoutBackgroundColor = (Color)Application.Current.Resources["StaticPrimaryColor"];
            Title = "VirtualWaiter";
            BindingContext = viewModel;
            FlyoutHeaderTemplate = new DataTemplate(LoadFlyoutHeader);
            ItemTemplate = new DataTemplate(new FlyoutItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

            var restaurantItem = new MyFlyoutItem { Icon = "map_marker.svg", Route = "restaurantList" };
            restaurantItem.SetDynamicResource(BaseShellItem.TitleProperty, "restaurantChoose");
            restaurantItem.SetBinding(MyFlyoutItem.SubtitleProperty, "SelectedRestaurantName");
            restaurantItem.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(RestaurantListPage)) });
            Items.Add(restaurantItem);

            var menuItem = new MyFlyoutItem { Icon = "silverware.svg", Route = "menu" };
            menuItem.SetDynamicResource(BaseShellItem.TitleProperty, "menu");
            menuItem.SetBinding(FlyoutItem.IsVisibleProperty, "IsRestaurantSelected");
            menuItem.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(RestaurantCardMenuPage)) });
            Items.Add(menuItem);

            var ordersItem = new MyFlyoutItem { Icon = "orders_outline.svg" };
            ordersItem.SetDynamicResource(BaseShellItem.TitleProperty, "orders");
            ordersItem.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(OrdersPage)) });
            Items.Add(ordersItem);

            var benefitsItem = new MyFlyoutItem { Icon = "gift.svg", Route = "benefitsZone" };
            benefitsItem.SetDynamicResource(BaseShellItem.TitleProperty, "benefitsZone");
            benefitsItem.SetBinding(FlyoutItem.IsVisibleProperty, new Binding("AreButtonsVisible", converter: boolToNeg));

            var benefitsTab = new Tab { Route = "benefitsTab", Style = baseStyle };
            benefitsTab.SetDynamicResource(BaseShellItem.TitleProperty, "benefitsZone");

            var pointsContent = new ShellContent { ContentTemplate = new DataTemplate(typeof(UserPointsPage)), Route = "userPointsInfo" };
            pointsContent.SetDynamicResource(BaseShellItem.TitleProperty, "userPoints");
            benefitsTab.Items.Add(pointsContent);

            var qrCodeContent = new ShellContent { ContentTemplate = new DataTemplate(typeof(UserQRCodePage)), Route = "userQRCodeInfo" };
            qrCodeContent.SetDynamicResource(BaseShellItem.TitleProperty, "commands");
            benefitsTab.Items.Add(qrCodeContent);

            var giftsContent = new ShellContent { ContentTemplate = new DataTemplate(typeof(UserGiftsPage)), Route = "userGiftsInfo" };
            giftsContent.SetDynamicResource(BaseShellItem.TitleProperty, "awards");
            benefitsTab.Items.Add(giftsContent);

            benefitsItem.Items.Add(benefitsTab);
            Items.Add(benefitsItem);

            var languageItem = new MyFlyoutItem { Icon = "translate.svg" };
            languageItem.SetDynamicResource(BaseShellItem.TitleProperty, "changeLanguage");
            languageItem.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(LanguagePage)) });
            Items.Add(languageItem);

            var applicationItem = new MyFlyoutItem { Icon = "info.svg" };
            applicationItem.SetDynamicResource(BaseShellItem.TitleProperty, "application");
            applicationItem.Items.Add(new ShellContent { ContentTemplate = new DataTemplate(typeof(SettingsPage)) });
            Items.Add(applicationItem);
        }
    }
}
