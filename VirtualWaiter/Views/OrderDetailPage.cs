/*
 * Builds the XAML order page, hands a given order to its view model, and sets a shared static
 * ShellNavigationViewModel flag whenever the page disappears.
 */
using VirtualWaiter.Models;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailPage : ContentPage
    {
        public OrderDetailPage()
        {
            InitializeComponent();
            Disappearing += (s,e) => ShellNavigationViewModel.DoNotRefresh = true;
        }

        public OrderDetailPage(OrderModel model) : this()
        {
            // The chained this() runs first, so InitializeComponent has completed before Init
            // receives the order.
            viewModel.Init(model);
        }
    }
}
