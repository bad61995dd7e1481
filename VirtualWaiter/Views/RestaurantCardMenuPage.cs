/*
 * Shows a restaurant's menu, or a prompt to choose a restaurant when no API URL is set. On each
 * appearance with a URL it loads the menu through the view model, returns to the first category
 * and points the dish list at that category's dishes. The list's ItemsSource switches between the
 * category dishes and search results built here, and the category bar is hidden while a search is
 * active. Tapping a dish card's button animates the card between normal and small states; when
 * shrinking, it builds radio buttons and check boxes bound to the dish's model objects. A static
 * cart-changed event keeps the cart badge up to date.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System.Timers;
using Xamarin.Forms;

using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Helpers;
using PelviTro.Converters;
using System.IO;
using VirtualWaiter.Controls;
using Xamarin.CommunityToolkit.UI.Views;
using PelviTro.Controls;

namespace VirtualWaiter.Views
{
    public partial class RestaurantCardMenuPage : ContentPage
    {
        /// <summary>
        /// Shared by every "see more" link built in CreateDishAdditionsCheckBoxes, so each link
        /// hides while its expander is open.
        /// </summary>
        readonly BoolToNegationConverter boolToNegation = new BoolToNegationConverter();

        /// <summary>
        /// Cleared on the first appearance that has a restaurant; both branches of OnAppearing show
        /// the category bar in the same way.
        /// </summary>
        public bool IsFirstLoad { get; set; } = true;

        public RestaurantCardMenuPage()
        {
            InitializeComponent();


            // The handler is an anonymous lambda on a static event, so it can't be removed by
            // reference, and the badge updates on each cart change, including while the page is
            // hidden.
            DatabaseHelper.ShoppingCardChanged += (s, e) =>
            {
                RefreshBadges();
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // With no API URL the category bar is hidden, the selection prompt is shown and
            // nothing is loaded.
            if (string.IsNullOrEmpty(BaseViewModel.HttpConnection.CurrentApiUrl))
            {
                Kategorie.IsVisible = false;
                needSelectRestaurantView.IsVisible = true;
            }
            else
            {
                // The cast requires the current shell to be AppShell; the restaurant name is
                // copied from its view model on each appearance.
                var shell = (AppShell)Shell.Current;
                viewModel.RestaurantName = shell.ViewModel.SelectedRestaurantName;

                needSelectRestaurantView.IsVisible = false;
                if (IsFirstLoad)
                {
                    Kategorie.IsVisible = true;
                    IsFirstLoad = false;
                }
                else
                {
                    Kategorie.IsVisible = true;
                }
                // Badges refresh before the DoNotRefresh check, so the count stays current even
                // when loading is skipped.
                RefreshBadges();


                // One-shot flag: when set elsewhere, this appearance skips the reload and clears
                // the flag, so the next appearance loads again.
                if (ShellNavigationViewModel.DoNotRefresh)
                {
                    ShellNavigationViewModel.DoNotRefresh = false;
                    return;
                }

                // Loading must finish before the list source and first category are set, because
                // both read the view model's collections afterward.
                await viewModel.LoadAsync();

                ListTest.ItemsSource = viewModel.ListOfDishesForCurrentCategory;

                // Always goes back to the first category after a load; none when the menu has no
                // categories.
                viewModel.FoodCategorie = viewModel.FoodCategories.FirstOrDefault();
                // Setting SelectedItem raises Kategorie_SelectionChanged, which marks the category
                // selected and runs the category-change command.
                Kategorie.SelectedItem = viewModel.FoodCategorie;

                // Tab names are replaced only when CheckPromo returns true; otherwise TabsNames
                // keeps its previous value. Guests get no reservation tab. These strings must
                // match those compared in Zakladki_SelectionChanged exactly.
                if (await viewModel.CheckPromo())
                {
                    ObservableCollection<string> names = new ObservableCollection<string>();
                    names.Add("Promocje");
                    names.Add("O restauracji");
                    names.Add("Wezwij kelnera");

                    if (DatabaseHelper.GetCurrentUser().IsGuest == false)
                    {
                        names.Add("Zarezerwuj stolik");
                    }


                    viewModel.TabsNames = names;
                }
            }

        }

        /// <summary>
        /// async void so the alert can be awaited; callers don't wait for it. Any exception while
        /// reading the cart shows a generic alert instead of updating the badge.
        /// </summary>
        async void RefreshBadges()
        {
            try
            {
                int count = DatabaseHelper.GetAllUserDishesFromShoppingCard().Count;

                // Count 7 shows "7", count 100 shows "99+", and count 0 hides the badge on the
                // next line.
                shoppingCart.BadgeText = count > 99 ? "99+" : count.ToString();
                shoppingCart.BadgeIsVisible = count > 0;
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(
                    "Błąd!", "Coś poszło nie tak...", "OK");

            }
        }

        /// <summary>
        /// Keeps each tag's IsSelected flag in step with the selection. Items leaving the selection
        /// are cleared before new ones are set, so an item present in both lists ends up true.
        /// Exceptions, including an invalid cast from a non-TagsViewModel item, are swallowed.
        /// </summary>
        private void Tags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                foreach (TagsViewModel item in e.PreviousSelection)
                {
                    item.IsSelected = false;
                }

                foreach (TagsViewModel item in e.CurrentSelection)
                {
                    item.IsSelected = true;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only the first item of each selection is used. When the selection becomes empty,
        /// indexing CurrentSelection throws, and the catch leaves the flags and list as they were.
        /// </summary>
        private void Kategorie_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.PreviousSelection.Count > 0)
                {
                    (e.PreviousSelection[0] as FoodCategory).IsSelected = false;
                }

                (e.CurrentSelection?[0] as FoodCategory).IsSelected = true;

                viewModel.ChangeCurrentCardCategoryIndexCommand.Execute(e.CurrentSelection?[0]);

                // Reassigned after the command so the list shows whatever collection the view
                // model holds for the new category.
                ListTest.ItemsSource = viewModel.ListOfDishesForCurrentCategory;

            }
            catch (Exception)
            {
            }
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (viewModel.IsBusy)
                return;

            viewModel.IsBusy = true;

            viewModel.IsBusy = false;

        }

        /// <summary>
        /// For each configuration it adds one label, then one radio button per position. GroupName
        /// is the configuration name, so positions within one configuration are mutually exclusive;
        /// two configurations with the same name would share a group. The choice lives on each
        /// PositionModel through the IsChecked binding.
        /// </summary>
        void CreateDishConfigurationRadioButtons(StackLayout dishConfigurationsStackLayout, List<ConfigurationOfDishModel> ConfigurationOfDishList)
        {
            // Cleared first so repeated calls don't duplicate controls.
            dishConfigurationsStackLayout.Children.Clear();
            foreach (ConfigurationOfDishModel configurationOfDish in ConfigurationOfDishList)
            {
                Label label = new Label()
                {
                    BindingContext = configurationOfDish,
                    Margin = new Thickness(0, 8, 0, 0),

                };
                label.SetBinding(Label.TextProperty, new Binding("NameOfConfiguration"));

                dishConfigurationsStackLayout.Children.Add(label);

                foreach (PositionModel position in configurationOfDish.ListOfPositions)
                {
                    RadioButton radioButton = new RadioButton
                    {
                        GroupName = configurationOfDish.NameOfConfiguration,
                        TextColor = Color.Black,
                        FontSize = 14
                    };

                    radioButton.BindingContext = position;
                    radioButton.SetBinding(RadioButton.ContentProperty, new Binding("NameAndPrice"));
                    radioButton.SetBinding(RadioButton.IsCheckedProperty, new Binding("IsChecked"));

                    dishConfigurationsStackLayout.Children.Add(radioButton);
                }
            }
        }

        /// <summary>
        /// In each addition group the first three items go into the expander's header and the rest
        /// into its hidden content. For example, a group of 5 shows 3 check boxes, and items 4 and
        /// 5 sit behind "see more". index counts items and restarts for each group.
        /// </summary>
        void CreateDishAdditionsCheckBoxes(StackLayout additionsStackLayout, List<AdditionGroupModel> AdditionsGroup)
        {
            additionsStackLayout.Children.Clear();
            foreach (AdditionGroupModel ZestawPropozycje in AdditionsGroup)
            {
                int index = 0;
                var stackLayoutVisible = new StackLayout();
                var stackLayoutHidden = new StackLayout();
                stackLayoutVisible.Children.Add(new Label { Text = ZestawPropozycje.Name });

                foreach (AdditionModel PozycjaZestawu in ZestawPropozycje.Items)
                {
                    index++;
                    var checkbox = new CheckboxWithText
                    {
                        BackgroundColor = Color.Transparent,
                        CheckboxColor = Color.Black,
                        TextColor = Color.Black,
                    };
                    checkbox.BindingContext = PozycjaZestawu;
                    checkbox.SetBinding(CheckboxWithText.TextProperty, new Binding("NameAndPrice"));
                    checkbox.SetBinding(CheckboxWithText.IsCheckedProperty, new Binding("IsChecked"));

                    if (index <= 3)
                    {
                        stackLayoutVisible.Children.Add(checkbox);
                    }
                    else
                    {
                        stackLayoutHidden.Children.Add(checkbox);
                    }
                }

                Expander expander = new Expander()
                {
                    Header = stackLayoutVisible,
                    Margin = new Thickness(0, 8)
                };
                // The links exist only for groups with more than three items; with three or fewer,
                // the expander's content is an empty layout. "See more" sits in the header and
                // hides through the negated IsExpanded binding while open. "See less" sits at the
                // end of the hidden content, so it shows only when the group is expanded.
                if (index > 3)
                {
                    var iconWithText = new IconWithText
                    {
                        Text = ShellNavigationViewModel.GetResource("seeMore"),
                        TextFontAttribute = FontAttributes.Bold,
                        IconSource = "chevron_down.svg",
                        IconFill = Color.DarkGray
                    };
                    iconWithText.BindingContext = expander;
                    iconWithText.Tapped += (s, e) =>
                    {
                        expander.IsExpanded = !expander.IsExpanded;

                    };
                    // The binding path resolves against the expander set as BindingContext above.
                    iconWithText.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "IsExpanded", Converter = boolToNegation });

                    stackLayoutVisible.Children.Add(iconWithText);

                    var iconWithHide = new IconWithText()
                    {
                        Text = ShellNavigationViewModel.GetResource("seeLess"),
                        TextFontAttribute = FontAttributes.Bold,
                        IconSource = "chevron_up.svg",
                        IconFill = Color.DarkGray
                    };
                    iconWithHide.BindingContext = expander;
                    iconWithHide.Tapped += (s, e) =>
                    {
                        expander.IsExpanded = !expander.IsExpanded;

                    };

                    stackLayoutHidden.Children.Add(iconWithHide);
                }
                expander.Content = stackLayoutHidden;

                additionsStackLayout.Children.Add(expander);

            }
        }

        /// <summary>
        /// Finds sibling views by fixed position. The button's third ancestor must be a Grid whose
        /// children are the image (0), a ScrollView whose StackLayout holds the configuration
        /// layout (0) and additions layout (1), and the CardStackLayout (2). Changing the card
        /// template's structure makes these casts yield null and throw.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            var cardImage = ((sender as CardButton).Parent.Parent.Parent as Grid).Children[0] as CardImage;
            var dishConfigurationsStackLayout =
                (((((sender as CardButton).Parent.Parent.Parent as Grid).Children[1] as ScrollView).Content as StackLayout).Children[0] as StackLayout);
            var additionsStackLayout =
                (((((sender as CardButton).Parent.Parent.Parent as Grid).Children[1] as ScrollView).Content as StackLayout).Children[1] as StackLayout);
            var cardStackLayout = (((sender as CardButton).Parent.Parent.Parent as Grid).Children[2] as CardStackLayout);

            var cardButton = sender as CardButton;
            var currentDish = cardButton.BindingContext as DishModel;

            // Acts only when all three parts share a state; with mixed states a tap does nothing.
            // NORMAL shrinks the image to 0.4 and the text layout to 0.5 relative to the image,
            // then builds the options. SMALL restores all three and clears the options.
            if (cardImage.state == State.NORMAL && cardStackLayout.state == State.NORMAL && cardButton.state == State.NORMAL)
            {
                await Task.WhenAll(
                    cardImage.TransformTo(0.4),
                    cardStackLayout.TransformTo(0.5, cardImage),
                    cardButton.SmallState()
                );

                // Options are built after the animation completes. Each section has its own catch,
                // so a failure in configurations doesn't stop additions from being built.
                try
                {
                    if (currentDish.DishConfigurations != null && currentDish.DishConfigurations.Count > 0)
                    {
                        CreateDishConfigurationRadioButtons(dishConfigurationsStackLayout, currentDish.DishConfigurations);
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    if (currentDish.AdditionsGroup != null && currentDish.AdditionsGroup.Count > 0)
                    {
                        CreateDishAdditionsCheckBoxes(additionsStackLayout, currentDish.AdditionsGroup);
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (cardImage.state == State.SMALL && cardStackLayout.state == State.SMALL && cardButton.state == State.SMALL)
            {
                await Task.WhenAll(
                    cardImage.TransformTo(),
                    cardStackLayout.TransformTo(),
                    cardButton.NormalState()
                );
                // Because the options are cleared on collapse, they are rebuilt from the model on
                // the next expand; selections survive only through the bound model properties.
                dishConfigurationsStackLayout.Children.Clear();
                additionsStackLayout.Children.Clear();
            }
        }

        /// <summary>
        /// Both branches flip Checked, so a tap anywhere on the area toggles the switch either way.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (switchButton.Checked == false)
            {
                switchButton.Checked = !switchButton.Checked;
            }
            else
            {
                switchButton.Checked = !switchButton.Checked;
            }
        }

        /// <summary>
        /// Maps the tapped tab label to a view model command and uses the page's IsBusy, not the
        /// view model's, to ignore re-entry. SelectedItem is reset in finally so the same tab can
        /// be tapped again. The selection change this reset raises arrives while IsBusy is still
        /// true, so it is ignored.
        /// </summary>
        private void Zakladki_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsBusy == false)
            {
                IsBusy = true;
                try
                {
                    if ((e.CurrentSelection[0] as string) == "Promocje")
                    {
                        viewModel.OpenPromoCommand.Execute("");
                    }
                    else if ((e.CurrentSelection[0] as string) == "O restauracji")
                    {
                        viewModel.GoToInfoCommand.Execute("");
                    }
                    else if ((e.CurrentSelection[0] as string) == "Wezwij kelnera")
                    {
                        viewModel.OpenCallWaiterCommand.Execute("");
                    }
                    else if ((e.CurrentSelection[0] as string) == "Zarezerwuj stolik")
                    {
                        viewModel.OpenTableReservationCommand.Execute("");
                    }

                }
                catch (Exception)
                {
                }
                finally
                {
                    (sender as CollectionView).SelectedItem = null;
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// A case-sensitive substring match over every dish in every category group, rebuilt on
        /// each text change. A dish listed in two groups appears twice. For example, "Pizza"
        /// matches "Pizza Margherita", but "pizza" does not.
        /// </summary>
        private void CustomSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SzukajDania.Text))
            {
                Kategorie.IsVisible = false;
                viewModel.ListOfSearchedDishes = new DishesGroup();
                foreach (var grupaDan in viewModel.DishGroupsForCategories)
                {
                    foreach (var dzbanek in grupaDan)
                    {
                        if (dzbanek.Name.Contains(SzukajDania.Text))
                        {
                            viewModel.ListOfSearchedDishes.Add(dzbanek);
                        }
                    }
                }
                ListTest.ItemsSource = viewModel.ListOfSearchedDishes;
            }
            else
            {
                // An empty or null query brings back the category bar and the list for the
                // current category.
                Kategorie.IsVisible = true;
                ListTest.ItemsSource = viewModel.ListOfDishesForCurrentCategory;
            }
        }
        /// <summary>
        /// Opens the dish detail and clears the row selection so the same row can be tapped again.
        /// The search text is cleared after navigating, so a search doesn't carry over to the next
        /// visit.
        /// </summary>
        private void ListTest_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (IsBusy == false)
            {
                IsBusy = true;
                viewModel.GoToDetailCommand.Execute(e.Item);
                (sender as ListView).SelectedItem = null;
                SzukajDania.Text = "";
                IsBusy = false;
            }
        }
    }
}
