/*
 * Shows a message in a popup that closes only when the confirm label is tapped, because the back
 * button is ignored.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopup : PopupPage
    {
        public AlertPopup(string message)
        {
            InitializeComponent();

            // messageLabel is set up by InitializeComponent, so this must come after that call.
            this.messageLabel.Text = message;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }

        async void OnConfirmClickableLabelTapped(object sender, EventArgs e)
        {
            // Removes the topmost popup from the stack, with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
