/*
 * Shows a page whose content comes entirely from its compiled XAML; the code-behind only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
