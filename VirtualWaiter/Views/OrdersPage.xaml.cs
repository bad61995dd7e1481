using System;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;

namespace VirtualWaiter.Views
{
    public partial class OrdersPage : ContentPage
    {
        public OrdersPage()
        {  
            InitializeComponent();

            // Every time this page disappears, it sets a static flag that is shared through
            // ShellNavigationViewModel.
            Disappearing += (s, e) =>
            {
                ShellNavigationViewModel.DoNotRefresh = true;
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The data reloads on every appearance, not only when the page is first built.
            await viewModel.LoadAsync();
        }
    }
}
