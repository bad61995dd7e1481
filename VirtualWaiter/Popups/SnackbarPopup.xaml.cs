using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SnackbarPopup : PopupPage
    {
        /// <summary>
        /// Time in milliseconds the message stays visible before the popup closes itself; zero
        /// closes it at once.
        /// </summary>
        public int Duration { get; set; }
        public Frame Frame { get => frame; set => frame = value; }
        public Label MessageLabel { get => messageLabel; set => messageLabel = value; }
        public SnackbarPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// After waiting Duration, removes this popup only if it is still shown, which avoids an
        /// exception when something else already closed it.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await Task.Delay(Duration);

            if (PopupNavigation.Instance.PopupStack.Contains(this))
            {
                // Removes this popup even if another opened above it during the delay.
                await PopupNavigation.Instance.RemovePageAsync(this, true);
            }
        }
        /// <summary>
        /// Returning true swallows the back button, so the message can only close by its timer.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
