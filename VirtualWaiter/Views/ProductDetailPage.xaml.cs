/*
 * Builds a dish detail page whose option controls are generated in code from the view model
 * instead of declared in markup. The model-taking constructor initializes the view model, resolves
 * a text color, then builds one radio-button group per dish configuration and one expander per
 * addition group, each control bound to its own item so a choice lands on that item's IsChecked.
 * Leaving the page sets a static flag on ShellNavigationViewModel, and the button handler pops the
 * page off the navigation stack.
 */
using System;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using PelviTro.Converters;
using PelviTro.Controls;

namespace VirtualWaiter.Views
{
    public partial class ProductDetailPage : ContentPage
    {
        private readonly BoolToNegationConverter boolToNegation = new BoolToNegationConverter();

        /// <summary>
        /// Stays Color.Default when the resource lookup in TryGetLabelFontColor fails, so the
        /// generated controls keep the platform's default text color.
        /// </summary>
        private Color labelTextColor = Color.Default;
        /// <summary>
        /// Read when the page is constructed; unlike the text color, this lookup has no try/catch
        /// around it.
        /// </summary>
        private Color accentColor = (Color)Application.Current.Resources["AccentColor"];

        public ProductDetailPage()
        {
            InitializeComponent();

            Disappearing += (s, e) =>
            {
                // The flag is static, so it is shared by every page instance and is set on each
                // disappearance.
                ShellNavigationViewModel.DoNotRefresh = true;
            };
        }

        public ProductDetailPage(Models.DishModel model) : this()
        {
            // The two builders below read this view model's lists, so it must be initialized
            // before they run.
            viewModel.Init(model);

            // The color is copied into each control's TextColor when the control is created, not
            // bound, so it must be resolved before the builders run.
            TryGetLabelFontColor();
            CreateDishConfigurationRadioButtons();
            CreateDishAdditionsCheckBoxes();
        }

        private void TryGetLabelFontColor()
        {
            try
            {
                labelTextColor = (Color)Application.Current.Resources["OnSurfaceColor"];
            }
            catch (System.Exception) { }
        }

        private void CreateDishConfigurationRadioButtons()
        {
            // Clearing first means a repeated call replaces the controls instead of duplicating
            // them.
            dishConfigurationsStackLayout.Children.Clear();

            foreach (var configurationOfDish in viewModel.ConfigurationOfDishList)
            {
                var label = new Label
                {
                    BindingContext = configurationOfDish,
                    Margin = new Thickness(0, 8, 0, 0),
                };

                label.SetBinding(Label.TextProperty, nameof(configurationOfDish.NameOfConfiguration));
                dishConfigurationsStackLayout.Children.Add(label);

                foreach (var item in configurationOfDish.ListOfPositions)
                {
                    // Using the configuration name as GroupName makes the buttons of one
                    // configuration mutually exclusive; two configurations with the same name
                    // would share one group.
                    var radioButton = new RadioButton()
                    {
                        GroupName = configurationOfDish.NameOfConfiguration,
                        TextColor = labelTextColor,
                        FontSize = 14,
                        BindingContext = item,
                    };

                    radioButton.SetBinding(RadioButton.ContentProperty, nameof(item.NameAndPrice));
                    radioButton.SetBinding(RadioButton.IsCheckedProperty, nameof(item.IsChecked));

                    dishConfigurationsStackLayout.Children.Add(radioButton);
                }
            }
        }

        private void CreateDishAdditionsCheckBoxes()
        {
            additionsStackLayout.Children.Clear();

            foreach (var additionInGroup in viewModel.AdditionsGroup)
            {
                // Counts the items of this group only: with five items, items 1 to 3 go in the
                // always-shown header and items 4 and 5 go in the collapsible content.
                var count = 0;
                var visubleAdditionStackLayout = new StackLayout();
                var invisibleAdditionStackLayout = new StackLayout();

                visubleAdditionStackLayout.Children.Add(new Label()
                {
                    Text = additionInGroup.Name,
                });

                foreach (var addition in additionInGroup.Items)
                {
                    count++;

                    var checkbox = new CheckboxWithText()
                    {
                        BackgroundColor = Color.Transparent,
                        CheckboxColor = accentColor,
                        TextColor = labelTextColor,
                        BindingContext = addition,
                    };

                    checkbox.SetBinding(CheckboxWithText.TextProperty, nameof(addition.NameAndPrice));
                    checkbox.SetBinding(CheckboxWithText.IsCheckedProperty, nameof(addition.IsChecked));

                    if (count <= 3)
                    {
                        visubleAdditionStackLayout.Children.Add(checkbox);
                    }
                    else
                    {
                        invisibleAdditionStackLayout.Children.Add(checkbox);
                    }
                }

                // The header is always visible; the content appears only while the expander is
                // expanded.
                var expander = new Xamarin.CommunityToolkit.UI.Views.Expander()
                {
                    Header = visubleAdditionStackLayout,
                    Margin = new Thickness(0, 8),
                };

                // Only groups with more than three items get toggles; otherwise the expander's
                // content is an empty stack and nothing can be revealed.
                if (count > 3)
                {
                    var seeMoreIconWithText = new IconWithText()
                    {
                        Text = ShellNavigationViewModel.GetResource("seeMore"),
                        TextFontAttribute = FontAttributes.Bold,
                        IconSource = "chevron_down.svg",
                        IconFill = Color.DarkGray,
                        BindingContext = expander,
                    };
                    // Tapping flips IsExpanded rather than setting it, so the same handler works
                    // from either state.
                    seeMoreIconWithText.Tapped += (s, e) => expander.IsExpanded = !expander.IsExpanded;
                    // Bound through the negation converter to the expander's IsExpanded, so "see
                    // more" shows only while collapsed.
                    seeMoreIconWithText.SetBinding(CommandFrame.IsVisibleProperty, nameof(expander.IsExpanded),
                        converter: boolToNegation);

                    visubleAdditionStackLayout.Children.Add(seeMoreIconWithText);

                    var seeLessIconWithText = new IconWithText()
                    {
                        Text = ShellNavigationViewModel.GetResource("seeLess"),
                        TextFontAttribute = FontAttributes.Bold,
                        IconSource = "chevron_up.svg",
                        IconFill = Color.DarkGray,
                        BindingContext = expander,
                    };
                    seeLessIconWithText.Tapped += (s, e) => expander.IsExpanded = !expander.IsExpanded;

                    // Placed in the hidden content, so "see less" is visible only while the group
                    // is expanded.
                    invisibleAdditionStackLayout.Children.Add(seeLessIconWithText);
                }

                expander.Content = invisibleAdditionStackLayout;
                additionsStackLayout.Children.Add(expander);
            }
        }

        private void OnStepperWithEntryValueChanged(object sender, PelviTro.Controls.ValueChangedEventArgs e)
        {
            // Copies the stepper's new value into the view model's Count.
            viewModel.Count = e.NewValue;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // The returned task is not awaited, so this handler returns before the pop completes.
            Navigation.PopAsync();
        }
    }
}
