/*
 * Shopping cart page that shows an empty-cart placeholder and hides the list footer when the view
 * model's items are empty, animating that change when the items later empty. Stepper edits pass
 * the dish and its new count to the view model, and leaving the page sets a shared navigation
 * flag.
 */
using System;
using System.Threading.Tasks;
using VirtualWaiter.Models;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelviTro.Controls;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingCardPage : ContentPage
    {
       

        public ShoppingCardPage()
        {
            InitializeComponent();
            Disappearing += (s, e) =>
            {
                ShellNavigationViewModel.DoNotRefresh = true; 
            };
            // A null Items list makes this comparison false, so the placeholder stays hidden and
            // the footer shown.
            emptyShoppingCard.IsVisible = viewModel.Items?.Count == 0;
            ((VisualElement)listType.Footer).IsVisible = !emptyShoppingCard.IsVisible;
            viewModel.ItemsChanged += async (s, e) =>
            {
                await CheckAndHideButtons();
            };

        }

        async Task CheckAndHideButtons()
        {
            var items = viewModel.Items;
            if (items is null)
                return;

            // Only the empty case is handled; a non-empty list changes nothing here.
            if(items.Count == 0)
            {
                // Starting transparent and 480 units to the right lets the fade and the slide
                // bring the placeholder into place.
                emptyShoppingCard.Opacity = 0;
                emptyShoppingCard.TranslationX = 480;
                emptyShoppingCard.IsVisible = true;

                var footer = (VisualElement)listType.Footer;

                // These run together, so the wait lasts as long as the 1000 ms bounce.
                await Task.WhenAll(
                    emptyShoppingCard.FadeTo(1, 500, Easing.CubicOut),
                    emptyShoppingCard.TranslateTo(0, 0, 1000, Easing.BounceOut),
                    footer?.FadeTo(0, 500, Easing.Linear));
            }

        }

        void OnStepperWithEntryValueChanged(object sender, PelviTro.Controls.ValueChangedEventArgs e)
        {
            // The stepper's parameter carries the dish it belongs to, which this cast requires to
            // be a DishModel.
            var item = (DishModel)((StepperWithEntry)sender).ValueChangedParameter;
           viewModel.ChangeItemCountValue(item, e.NewValue);
        }
    }
}
