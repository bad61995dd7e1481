/*
 * Popup page from the Rg.Plugins.Popup library whose content is declared in XAML compiled at build
 * time.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategorySelectPopup : PopupPage
    {
        public CategorySelectPopup()
        {
            // Builds the XAML-declared controls, and named elements stay null until this call
            // runs.
            InitializeComponent();
        }

        private void ClickableLabel_Tapped(object sender, EventArgs e)
        {
        }
    }
}
