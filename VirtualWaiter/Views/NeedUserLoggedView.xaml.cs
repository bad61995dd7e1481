/*
 * Code-behind for a Xamarin.Forms view whose layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NeedUserLoggedView : ContentView
    {
        public NeedUserLoggedView()
        {
            // Builds the XAML-declared content; named elements are unavailable before this.
            InitializeComponent();
        }
    }
}
