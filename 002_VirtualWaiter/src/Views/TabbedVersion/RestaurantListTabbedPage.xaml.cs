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
using VirtualWaiter.Views.TabbedVersion;

namespace VirtualWaiter.Views.TabbedVersion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantListTabbedPage : TabbedPage
    {
        /// <summary>
        /// Hosts the delivery and pickup tabs under the dashboard title and icon. Tab order follows
        /// the XAML declaration, so delivery is shown first.
        /// </summary>
        public RestaurantListTabbedPage()
        {
            // Creates both child tab pages from the XAML; each tab runs its own constructor here.
            InitializeComponent();
        }
    }
}
