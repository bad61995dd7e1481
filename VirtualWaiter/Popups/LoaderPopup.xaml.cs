/*
 * Shows a loading popup page, optionally with a message in its label, that the back button cannot
 * dismiss.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Popups {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoaderPopup : PopupPage {

        public LoaderPopup() {
            InitializeComponent();
        }

        public LoaderPopup(string message) {

            InitializeComponent();
            // This must come after InitializeComponent, which creates label.
            label.Text = message;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the popup stays open until code
        /// closes it.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            return true;
        }
    }
}
