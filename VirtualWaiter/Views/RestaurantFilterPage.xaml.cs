/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled ahead of time and only loaded here.
 */
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantFilterPage : ContentPage
    {
        public RestaurantFilterPage()
        {
            // Builds the controls declared in the page's XAML, so run it before code touches them.
            InitializeComponent();
        }
    }
}
