/*
 * Code-behind for a content page whose whole layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using VirtualWaiter.Models;
using Xamarin.Forms.Xaml;
using VirtualWaiter.ViewModels;
using System.Security.Principal;
using System.Linq.Expressions;

namespace VirtualWaiter.Views.TabbedVersion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantListPickUpTab : ContentPage
    {
        public RestaurantListPickUpTab()
        {
            // Builds the elements declared in XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
