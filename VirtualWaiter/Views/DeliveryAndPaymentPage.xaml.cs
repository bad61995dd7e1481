/*
 * Builds the delivery and payment choices as radio buttons from the view model's method lists and
 * shows the matching detail sections for whichever options are picked. On first appearance it
 * loads the view model, builds delivery then payment buttons, then reloads addresses. Later
 * appearances only reset the selected address and refresh the address list. Each button's
 * CheckedChanged handler stores a new method model in the view model, then toggles sections.
 * HidePhoneEntry reads both selections, so it reacts to whichever of the two has been chosen so
 * far.
 */
using System;
using System.Linq;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryAndPaymentPage : ContentPage
    {
        public DeliveryAndPaymentPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // LoadAsync must finish before the controls are built, because both builders iterate
            // the lists it fills; IsFirstLoad keeps the buttons from being rebuilt on return
            // visits.
            if (viewModel.IsFirstLoad)
            {
                await viewModel.LoadAsync();
                AddDeliveryMethodsControls();
                AddPaymentMethodsControls();
                await viewModel.ReloadAddresses();
                viewModel.IsFirstLoad = false;
            }
            else
            {
                // On a return visit the chosen address is replaced with an empty AddressModel
                // before the list is refreshed.
                viewModel.SelectedAddress = new AddressModel();
                await viewModel.RefreshAddresses();
            }
        }

        private void AddDeliveryMethodsControls()
        {
            // Clearing first keeps a repeated call from adding duplicate buttons.
            deliveryMethodGroup.Children.Clear();

            var isGuestUser = DatabaseHelper.GetCurrentUser().IsGuest;

            // True only when no cart dish has Delivery false; an empty cart also yields true,
            // since Any on an empty sequence is false.
            var isCartDeliverableToAddress = !(DatabaseHelper.GetAllUserDishesFromShoppingCard().Any(x => !x.Delivery));

            RadioButton lastDeliveryMethod = null;

            foreach (var item in viewModel.DeliveryMethods)
            {
                // For example, a cart holding one dish with Delivery false makes the
                // delivery_address option need validation, while delivery_table is unaffected.
                var needAddressValidation = !isCartDeliverableToAddress && item.Type == "delivery_address";
                if (needAddressValidation)
                {
                    viewModel.IsDeliveryAddressErrorVisible = true;
                }

                var needUserLogin = isGuestUser && item.Type == "delivery_address";
                if (needUserLogin)
                {
                    viewModel.NeedUserLogin = true;
                }

                // The button stays disabled when either the address check or the login requirement
                // applies to it.
                var radioButton = new RadioButton
                {
                    Content = item.Name,
                    FontSize = 14,
                    IsEnabled = !(needAddressValidation || needUserLogin)
                };

                radioButton.CheckedChanged += (s, e) =>
                {
                    viewModel.SelectedDeliveryMethod = new DeliveryMethodModel
                    {
                        Type = item.Type,
                        Name = item.Name
                    };

                    // Both sections are hidden first so at most one is shown; types not listed in
                    // the switch, such as personal pickup, leave both hidden.
                    tableNumberData.IsVisible = false;
                    deliveryAddressData.IsVisible = false;

                    try
                    {
                        switch (viewModel.SelectedDeliveryMethod.Type)
                        {
                            case "delivery_table":
                                tableNumberData.IsVisible = true;
                                break;
                            case "delivery_room":
                                tableNumberData.IsVisible = true;
                                break;
                            case "delivery_address":
                                deliveryAddressData.IsVisible = true;
                                break;
                        }

                        // The cash section depends on both delivery and payment choices, so it is
                        // recomputed after every delivery change.
                        HidePhoneEntry();
                    }
                    catch (Exception)
                    {
                        // On any exception thrown in the switch or HidePhoneEntry, the card
                        // section is hidden.
                        paymentCardData.IsVisible = false;
                    }
                };

                // A button that needs address validation is held back and appended after the loop,
                // so it is listed last; if several match, the last one seen is kept.
                if(needAddressValidation)
                {
                    lastDeliveryMethod = radioButton;
                }
                else
                {
                    deliveryMethodGroup.Children.Add(radioButton);
                }
            }

            if (lastDeliveryMethod != null)
            {
                deliveryMethodGroup.Children.Add(lastDeliveryMethod);
            }
        }

        private void AddPaymentMethodsControls()
        {
            paymentMethodGroup.Children.Clear();

            foreach (var item in viewModel.PaymentMethods)
            {
                var radioButton = new RadioButton
                {
                    Content = item.Name,
                    FontSize = 14,
                };

                radioButton.CheckedChanged += (s, e) =>
                {
                    viewModel.SelectedPaymentMethod = new PaymentMethodModel
                    {
                        Type = item.Type,
                        Name = item.Name
                    };

                    // All three payment sections are hidden first so only the one matching the new
                    // type is shown.
                    paymentCardData.IsVisible = false;
                    paymentRoomData.IsVisible = false;
                    paymentCashData.IsVisible = false;                   

                    try
                    {
                        switch (viewModel.SelectedPaymentMethod.Type)
                        {
                            case "card_tpay":
                                paymentCardData.IsVisible = true;
                                break;
                            case "card_p24":
                                paymentCardData.IsVisible = true;
                                break;
                            case "card_delivery":
                                paymentCardData.IsVisible = true;
                                break;
                            case "room":
                                paymentRoomData.IsVisible = true;
                                break;
                            // Cash shows no section here; paymentCashData is set by HidePhoneEntry
                            // below.
                            case "cash":
                                break;
                        }

                        HidePhoneEntry();
                    }
                    catch (Exception)
                    {
                        paymentCardData.IsVisible = false;
                    }
                };

                paymentMethodGroup.Children.Add(radioButton);
            }
        }

        private void HidePhoneEntry()
        {
            // For example, delivery_address with cash gives true, while delivery_table with cash
            // gives false; with either selection still null, the null-conditional compares are
            // false and the section stays hidden.
            paymentCashData.IsVisible =
                (viewModel.SelectedDeliveryMethod?.Type == "delivery_personal_pickup" || viewModel.SelectedDeliveryMethod?.Type == "delivery_address") &&
                (viewModel.SelectedPaymentMethod?.Type == "cash"
                || viewModel.SelectedPaymentMethod?.Type == "card"
                || viewModel.SelectedPaymentMethod?.Type == "card_delivery"
                || viewModel.SelectedPaymentMethod?.Type == "card_tpay"
                || viewModel.SelectedPaymentMethod?.Type == "card_p24");
        }

        public void addressPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker event is forwarded to the view model, which handles the new selection.
            viewModel.addressPickerSelectedIndexChanged();
        }
    }
}
