using Xamarin.Forms;
using VirtualWaiter.Models;
using Xamarin.Forms.Xaml;
using VirtualWaiter.Core;
using VirtualWaiter.Views.Resources;
using VirtualWaiter.ViewModels;
using VirtualWaiter.ViewModels.Resources;
using ZXing.Net.Mobile.Forms;
using System.Security.Principal;
using System.Linq.Expressions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using VirtualWaiter.Services;
using VirtualWaiter.Services.Responses;
using VirtualWaiter.Constants;
using Rg.Plugins.Popup.Services;

namespace VirtualWaiter.Views.TabbedVersion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantListPickUpTab : ContentPage
    {
        /// <summary>
        /// Pickup tab page. Its XAML holds only a centred placeholder label, so this page shows no
        /// restaurant data yet.
        /// </summary>
        public RestaurantListPickUpTab()
        {
            // Builds the content from the compiled XAML; nothing exists on the page before this
            // call returns.
            InitializeComponent();
        }
    }
}
