/*
 * Tabbed page whose XAML layout is compiled at build time and loaded by the constructor.
 */
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserTabbedPage : TabbedPage
    {
        public UserTabbedPage()
        {
            // Creates the tabs declared in the XAML; nothing else is set up here.
            InitializeComponent();
        }
    }
}
