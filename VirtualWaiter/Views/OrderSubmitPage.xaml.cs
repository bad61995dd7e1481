/*
 * Sets up a page listing an order's dishes, optionally seeds its view model with bill data, and
 * reloads that model each time the page appears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.ViewModels;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderSubmitPage : ContentPage
    {
        public OrderSubmitPage()
        {
            InitializeComponent();
            // Rows are built in code by CreateOrderItemCell rather than by a template from XAML.
            dishesList.ItemTemplate = new DataTemplate(CreateOrderItemCell);
            // The flag is static, so this setting applies beyond this page instance.
            ShellNavigationViewModel.DoNotRefresh = true;
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent and the template setup before Init receives
        /// billData.
        /// </summary>
        public OrderSubmitPage(BillData billData) : this()
        {
            viewModel.Init(billData);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance; since the method is async void, an exception from
            // LoadAsync reaches no caller.
            await viewModel.LoadAsync();
        }

    }
}
