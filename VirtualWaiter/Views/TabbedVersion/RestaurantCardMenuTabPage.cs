/*
 * Loads the page's XAML layout, then looks up each named element in it and stores it in a field,
 * so code can reach the star spans, buttons, lists and view model by name. It also builds the item
 * template for the category strip. Each item is a white two-row grid with a bold, centred category
 * name and a thin coloured bar beneath it that shows only while that category is selected.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using Newtonsoft.Json;
using VirtualWaiter.Models;
using VirtualWaiter.Controls;


namespace VirtualWaiter.Views.TabbedVersion
{
	public partial class RestaurantCardMenuTabPage : ContentPage
	{
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void __InitComponentRuntime()
		{
			// The lookups below search the name scope that loading the XAML sets up, so this call
			// has to come first.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::VirtualWaiter.Views.TabbedVersion.RestaurantCardMenuTabPage));
			RestaurantMenu = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "RestaurantMenu");
			// The view model is fetched by name like any element, so the page works with the
			// instance declared in the markup rather than one built in code.
			viewModel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::VirtualWaiter.ViewModels.RestaurantCardMenuViewModel>(this, "viewModel");
			Stars = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "Stars");
			MyStar1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Span>(this, "MyStar1");
			MyStar2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Span>(this, "MyStar2");
			MyStar3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Span>(this, "MyStar3");
			MyStar4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Span>(this, "MyStar4");
			MyStar5 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Span>(this, "MyStar5");
			orderList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PelviTro.Controls.SvgButton>(this, "orderList");
			infoButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PelviTro.Controls.SvgButton>(this, "infoButton");
			NeedLogin = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "NeedLogin");
			searchButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PelviTro.Controls.SvgButton>(this, "searchButton");
			Promo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "Promo");
			Kategorie = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>(this, "Kategorie");
			Tags = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>(this, "Tags");
			listView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PelviTro.Controls.CommandListView>(this, "listView");
			List = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PanCardView.CoverFlowView>(this, "List");
			switchButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PelviTro.Controls.SvgButton>(this, "switchButton");
			shoppingCart = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::PelviTro.Controls.SvgButton>(this, "shoppingCart");
			needSelectRestaurantView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::VirtualWaiter.Views.NeedSelectRestaurantView>(this, "needSelectRestaurantView");
		}

		private DataTemplate CreateCategoryTemplate()
		{
			// The factory runs once for each item the template creates, so every category gets its
			// own grid, label and indicator, each bound to that FoodCategory item.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					RowSpacing = 0,
					BackgroundColor = Color.White
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				// The star row takes the remaining height and the fixed 3-unit row holds the
				// selection bar; with the label asking for 50 and no row spacing, an item comes
				// out about 53 units tall.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });

				var titleLabel = new Label
				{
					StyleId = "TitleLabel",
					Padding = new Thickness(15, 0),
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					HeightRequest = 50,
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center
				};
				titleLabel.SetBinding(Label.TextProperty, nameof(FoodCategory.Name));
				Grid.SetRow(titleLabel, 0);
				grid.Children.Add(titleLabel);

				object primaryColor;
				// The page's own resources take precedence, and the application dictionary is
				// consulted only when the page lacks the key.
				if (!Resources.TryGetValue("StaticPrimaryColor", out primaryColor))
					Application.Current.Resources.TryGetValue("StaticPrimaryColor", out primaryColor);

				var activeIndicator = new BoxView
				{
					StyleId = "ActiveIndicator",
					BackgroundColor = (Color)primaryColor
				};
				// The bar is visible only while IsSelected is true; TwoWay mode also lets a change
				// to the bar's IsVisible flow back into IsSelected.
				activeIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(FoodCategory.IsSelected), BindingMode.TwoWay);
				Grid.SetRow(activeIndicator, 1);
				grid.Children.Add(activeIndicator);

				return grid;
			});
		}
	}
}
