/*
 * A Xamarin.Forms content view whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NeedSelectRestaurantView : ContentView
    {
        public NeedSelectRestaurantView()
        {
            // Creates the controls declared in the XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
