/*
 * Code-behind for a page that shows the view model's items, loads them each time the page appears,
 * and rebinds the list whenever the language changes.
 */
using System;
using System.Threading.Tasks;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagePage : ContentPage
    {
        public LanguagePage()
        {
            InitializeComponent();

            viewModel.LanguageChanged += async (s, e) =>
            {
                // Clearing the source and reassigning the same collection after a brief delay
                // makes the list redraw its rows instead of keeping the existing ones.
                listView.ItemsSource = null;
                await Task.Delay(10);
                listView.ItemsSource = viewModel.Items;
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await viewModel.LoadAsync();
        }
    }
}
