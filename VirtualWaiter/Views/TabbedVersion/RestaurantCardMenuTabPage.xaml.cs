/*
 * Shows a restaurant's menu either as animated cards or as a grouped list, with tag and category
 * filters and a shopping-cart badge. Each appearance subscribes to cart changes and either shows
 * the login and select-restaurant prompts when no API URL is set, or marks the view model busy,
 * takes the restaurant name from the root tabbed page, restores the card/list choice, refreshes
 * the badge, reloads data unless a static flag says to skip, and checks for a promo. Tapping a
 * card button grows or shrinks the tile and builds or clears radio buttons and checkboxes bound to
 * the dish model. The switch and the switch button both swap the two views.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Threading.Tasks;
using VirtualWaiter.Controls;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelviTro.Controls;
using PelviTro.Converters;

namespace VirtualWaiter.Views.TabbedVersion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantCardMenuTabPage : ContentPage
    {
        /// <summary>
        /// Shared by every "see more" label built in CreateDishAdditionsCheckBoxes, so that label
        /// is visible exactly when its expander's IsExpanded is false.
        /// </summary>
        readonly BoolToNegationConverter boolToNegation = new BoolToNegationConverter();

        /// <summary>
        /// Stays true until the first appearance that has an API URL; the no-URL branch leaves it
        /// untouched, so the card-view default still applies to the first real load.
        /// </summary>
        public bool IsFirstLoad { get; set; } = true;

        public RestaurantCardMenuTabPage()
        {
            InitializeComponent();
            // The item templates are built in code by the other parts of this page.
            Tags.ItemTemplate = CreateTagTemplate();
            Kategorie.ItemTemplate = CreateCategoryTemplate();
            // Group headers are built per group by LoadHeaderCell, while each item cell comes from
            // a MenuItemTemplate that is given this page.
            listView.GroupHeaderTemplate = new DataTemplate(LoadHeaderCell);
            listView.ItemTemplate = new DataTemplate(new MenuItemTemplate(this).LoadDataTemplate);
        }

        /// <summary>
        /// Being async void, everything after the first await runs once OnAppearing has already
        /// returned, so the page can be on screen while data is still loading.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed only while shown, so the static event keeps no page alive.
            DatabaseHelper.ShoppingCardChanged += OnShoppingCardChanged;

            // A null or empty CurrentApiUrl hides every menu part, including the list view, and
            // shows only the two prompt views.
            if (string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl))
            {
                NeedLogin.IsVisible = true;

                List.IsVisible = Tags.IsVisible = Kategorie.IsVisible = Stars.IsVisible = listView.IsVisible = false;
                needSelectRestaurantView.IsVisible = true;
            }
            else if (!viewModel.IsBusy)
            {
                // The busy flag makes an appearance that happens during a previous load do
                // nothing, and Switch_Toggled also ignores toggles while it is set.
                viewModel.IsBusy = true;

                // The cast chain requires MainPage to be a NavigationPage whose RootPage is an
                // AppTabbedPage; anything else throws InvalidCastException here.
                AppTabbedPage tabbedPage = (AppTabbedPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).RootPage;
                viewModel.RestaurantName = tabbedPage.GetViewModel().SelectedRestaurantName;

                needSelectRestaurantView.IsVisible = false;
                NeedLogin.IsVisible = false;
                // The first appearance shows the card view; later ones show the view the switch
                // stands for, so the card/list choice the user made survives later returns to the
                // tab, also after both views were hidden while no restaurant was chosen.
                if (IsFirstLoad)
                {
                    List.IsVisible = Tags.IsVisible = Kategorie.IsVisible = Stars.IsVisible = true;
                    IsFirstLoad = false;
                }
                else
                {
                    Tags.IsVisible = Kategorie.IsVisible = Stars.IsVisible = true;
                    List.IsVisible = !switchButton.Checked;
                    listView.IsVisible = switchButton.Checked;
                }

                // All five star labels are reset to the same glyph text on each load.
                MyStar1.Text = MyStar2.Text = MyStar3.Text = MyStar4.Text = MyStar5.Text = "\uDB81\uDCCE";

                RefreshBadges();

                // DoNotRefresh is a one-shot static flag: one appearance skips the reload and
                // clears it, so the next appearance loads again, and the current category
                // selection stays as it was.
                if (ShellNavigationViewModel.DoNotRefresh)
                {
                    ShellNavigationViewModel.DoNotRefresh = false;
                }
                else
                {
                    await viewModel.LoadAsync();
                    // Selects the first category after loading, or none if FoodCategories comes
                    // back empty.
                    viewModel.FoodCategorie = viewModel.FoodCategories.FirstOrDefault();
                    // Setting SelectedItem raises Kategorie_SelectionChanged, which marks the
                    // category as selected and runs the category-index command; when the value is
                    // null, that handler's empty CurrentSelection lands in its catch.
                    Kategorie.SelectedItem = viewModel.FoodCategorie;
                }

                // Runs on every appearance that has a URL, even when the reload was skipped.
                Promo.IsVisible = await viewModel.CheckPromo();

                viewModel.IsBusy = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DatabaseHelper.ShoppingCardChanged -= OnShoppingCardChanged;
        }

        /// <summary>
        /// Only receives events between OnAppearing and OnDisappearing, while the handler is
        /// subscribed.
        /// </summary>
        void OnShoppingCardChanged(object sender, EventArgs e) => RefreshBadges();

        async void RefreshBadges()
        {
            try
            {
                var userDishes = DatabaseHelper.GetAllUserDishesFromShoppingCard();
                // The badge counts the entries in the returned list: 150 entries show "99+", 7
                // show "7", and 0 hides the badge.
                int shopBadge = userDishes.Count;
                shoppingCart.BadgeText = shopBadge > 99 ? "99+" : shopBadge.ToString();
                shoppingCart.BadgeIsVisible = shopBadge > 0;
            }
            catch (Exception)
            {
                // Any failure reading the cart shows an alert on the main page, and the badge
                // keeps its previous text and visibility.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Błąd!", "Coś poszło nie tak...", "OK");
            }
        }

        /// <summary>
        /// Mirrors the collection's selection into each TagsViewModel's IsSelected, clearing the
        /// previous selection first so that an item in both lists ends up selected; an item of
        /// another type throws and is swallowed, leaving any items already changed as they are.
        /// </summary>
        void Tags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                foreach (object item in e.PreviousSelection)
                {
                    ((TagsViewModel)item).IsSelected = false;
                }
                foreach (object item in e.CurrentSelection)
                {
                    ((TagsViewModel)item).IsSelected = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Treats the selection as single: only element 0 of the previous and current selection is
        /// used, and the current FoodCategory is passed to ChangeCurrentCardCategoryIndexCommand.
        /// </summary>
        void Kategorie_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.PreviousSelection.Count > 0)
                {
                    ((FoodCategory)e.PreviousSelection[0]).IsSelected = false;
                }

                ((FoodCategory)e.CurrentSelection[0]).IsSelected = true;

                viewModel.ChangeCurrentCardCategoryIndexCommand.Execute(e.CurrentSelection[0]);
            }
            catch (Exception)
            {
            }
        }

        void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // While a load holds IsBusy the toggle is ignored, so the views are not swapped.
            if (viewModel.IsBusy)
            {
                return;
            }

            viewModel.IsBusy = true;

            // A true value shows listView and hides List; false does the opposite.
            if (e.Value)
            {
                List.IsVisible = false;
                listView.IsVisible = true;
            }
            else
            {
                List.IsVisible = true;
                listView.IsVisible = false;
            }

            viewModel.IsBusy = false;
        }

        /// <summary>
        /// Rebuilds the layout from scratch: for each configuration, a header label bound to
        /// NameOfConfiguration followed by one RadioButton per position. GroupName set to the
        /// configuration name makes that configuration's buttons mutually exclusive, and two
        /// configurations with the same name would share one group.
        /// </summary>
        void CreateDishConfigurationRadioButtons(StackLayout dishConfigurationsStackLayout, List<ConfigurationOfDishModel> ConfigurationOfDishList)
        {
            dishConfigurationsStackLayout.Children.Clear();
            foreach (var item in ConfigurationOfDishList)
            {
                Label header = new Label
                {
                    BindingContext = item,
                    Margin = new Thickness(0, 8, 0, 0),
                };
                header.SetBinding(Label.TextProperty, "NameOfConfiguration");
                dishConfigurationsStackLayout.Children.Add(header);
                foreach (var pos in item.ListOfPositions)
                {
                    RadioButton btn = new RadioButton
                    {
                        GroupName = item.NameOfConfiguration,
                        TextColor = Xamarin.Forms.Color.Black,
                        FontSize = 14,
                        BindingContext = pos,
                    };
                    btn.SetBinding(RadioButton.ContentProperty, "NameAndPrice");
                    // The checked state is bound to the position model, so the chosen option is
                    // kept on the DishModel and not in the control.
                    btn.SetBinding(RadioButton.IsCheckedProperty, "IsChecked");
                    dishConfigurationsStackLayout.Children.Add(btn);
                }
            }
        }

        /// <summary>
        /// Builds one Expander per addition group. The first three checkboxes go into the header,
        /// which is always visible, and the rest go into the body, which shows only when expanded;
        /// for example, five items give three in the head and two in the body.
        /// </summary>
        void CreateDishAdditionsCheckBoxes(StackLayout additionsStackLayout, List<AdditionGroupModel> AdditionsGroup)
        {
            additionsStackLayout.Children.Clear();
            foreach (var groupItem in AdditionsGroup)
            {
                int checkBoxNo = 0;
                StackLayout head = new StackLayout();
                StackLayout body = new StackLayout();
                head.Children.Add(new Label { Text = groupItem.Name });
                foreach (var item in groupItem.Items)
                {
                    // The counter is 1-based, so items 1 to 3 land in the head.
                    checkBoxNo++;
                    CheckboxWithText btn = new CheckboxWithText
                    {
                        BackgroundColor = Xamarin.Forms.Color.Transparent,
                        CheckboxColor = Xamarin.Forms.Color.Black,
                        TextColor = Xamarin.Forms.Color.Black,
                        BindingContext = item,
                    };
                    btn.SetBinding(CheckboxWithText.TextProperty, "NameAndPrice");
                    btn.SetBinding(CheckboxWithText.IsCheckedProperty, "IsChecked");

                    if (checkBoxNo <= 3)
                    {
                        head.Children.Add(btn);
                    }
                    else
                    {
                        body.Children.Add(btn);
                    }

                }

                Expander expander = new Expander
                {
                    Header = head,
                    Margin = new Thickness(0, 8),
                };

                // Only groups with more than three items get the toggles; with three or fewer the
                // body stays empty and no toggle is added.
                if (checkBoxNo > 3)
                {
                    IconWithText more = new IconWithText
                    {
                        Text = ShellNavigationViewModel.GetResource("seeMore"),
                        TextFontAttribute = FontAttributes.Italic,
                        IconSource = "chevron_down.svg",
                        IconFill = Xamarin.Forms.Color.DarkGray,
                        BindingContext = expander,
                    };
                    more.Tapped += (s, e) =>
                    {
                        expander.IsExpanded = !expander.IsExpanded;
                    };
                    // "See more" hides while the expander is open through the negation converter,
                    // while "see less" needs no binding because it sits in the body, which is
                    // visible only when expanded.
                    more.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded", converter: boolToNegation);
                    head.Children.Add(more);

                    IconWithText less = new IconWithText
                    {
                        Text = ShellNavigationViewModel.GetResource("seeLess"),
                        TextFontAttribute = FontAttributes.Italic,
                        IconSource = "chevron_up.svg",
                        IconFill = Xamarin.Forms.Color.DarkGray,
                        BindingContext = expander,
                    };
                    less.Tapped += (s, e) =>
                    {
                        expander.IsExpanded = !expander.IsExpanded;
                    };
                    body.Children.Add(less);
                }

                expander.Content = body;
                additionsStackLayout.Children.Add(expander);
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // The tile is found three parents above the button: a Grid holding the CardImage at 0,
            // a ScrollView at 1 whose StackLayout holds the configurations at 0 and the additions
            // at 1, and the CardStackLayout at 2. Any other layout makes these casts throw.
            CardImage cardImage = (CardImage)((Grid)((CardButton)sender).Parent.Parent.Parent).Children[0];
            StackLayout dishConfigurationsStackLayout = (StackLayout)((StackLayout)((ScrollView)((Grid)((CardButton)sender).Parent.Parent.Parent).Children[1]).Content).Children[0];
            StackLayout additionsStackLayout = (StackLayout)((StackLayout)((ScrollView)((Grid)((CardButton)sender).Parent.Parent.Parent).Children[1]).Content).Children[1];
            CardStackLayout contentLayout = (CardStackLayout)((Grid)((CardButton)sender).Parent.Parent.Parent).Children[2];
            CardButton button = ((CardButton)sender);
            DishModel contxt = (DishModel)((CardButton)sender).BindingContext;
            // Kafelek jest zmniejszony
            if (cardImage.state == State.NORMAL && contentLayout.state == State.NORMAL && button.state == State.NORMAL)
            {
                // All three parts must be in the same state for either branch to run; if their
                // states differ, the tap does nothing.
                await Task.WhenAll(
                       cardImage.TransformTo(0.4),
                       contentLayout.TransformTo(0.5, cardImage),
                       button.SmallState()
                );

                // The controls are built only after the animations finish, and each builder has
                // its own try so that a failure in configurations does not stop the additions.
                try
                {
                    // Create radioButton for dishConfigurations
                    if (contxt.DishConfigurations != null && contxt.DishConfigurations.Count > 0)
                    {
                        CreateDishConfigurationRadioButtons(dishConfigurationsStackLayout, contxt.DishConfigurations);
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    // Create checkbox with additions
                    if (contxt.AdditionsGroup != null && contxt.AdditionsGroup.Count > 0)
                    {
                        CreateDishAdditionsCheckBoxes(additionsStackLayout, contxt.AdditionsGroup);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Kafelek jest normalnej wielkości
            else if (cardImage.state == State.SMALL && contentLayout.state == State.SMALL && button.state == State.SMALL)
            {
                // After shrinking, both layouts are cleared, so the next expansion rebuilds the
                // controls from the model's current values.
                await Task.WhenAll(
                       cardImage.TransformTo(),
                       contentLayout.TransformTo(),
                       button.NormalState()
                );
                dishConfigurationsStackLayout.Children.Clear();
                additionsStackLayout.Children.Clear();
            }
        }

        /// <summary>
        /// Tapping the switch button flips it and swaps the views the same way the switch does.
        /// </summary>
        void SwitchButton_Tapped(object sender, EventArgs e)
        {
            // Checked true means listView is shown; OnAppearing reads this state on later loads.
            // Unlike Switch_Toggled, this handler does not check IsBusy.
            if (!switchButton.Checked)
            {
                switchButton.Checked = !switchButton.Checked;
                List.IsVisible = false;
                listView.IsVisible = true;
            }
            else
            {
                switchButton.Checked = !switchButton.Checked;
                List.IsVisible = true;
                listView.IsVisible = false;
            }
        }
    }
}
