// Stand-in for the Rg.Plugins.Popup package: the page that is shown over the current page.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// When true, a tap on the dimmed background closes the popup.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        /// <summary>
        /// When true, touches on the background reach the page underneath.
        /// </summary>
        public bool BackgroundInputTransparent { get; set; }
        public IPopupAnimation Animation { get; set; }
    }
}
