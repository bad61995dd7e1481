/*
 * Code-behind for a tabbed page whose child tabs are all declared in its compiled XAML.
 */
using Xamarin.Forms;
using VirtualWaiter.Models;
using Xamarin.Forms.Xaml;
using VirtualWaiter.ViewModels;
using System.Security.Principal;
using System.Linq.Expressions;
using VirtualWaiter.Views.TabbedVersion;

namespace VirtualWaiter.Views.TabbedVersion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantListTabbedPage : TabbedPage
    {
        public RestaurantListTabbedPage()
        {
            // Creates the tabs declared in XAML; they exist only after this call.
            InitializeComponent();
        }
    }
}
