using System;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SMSVerificationPage : ContentPage
    {
        public SMSVerificationPage(int id)
        {
            InitializeComponent();
            // viewModel is the RegistrationViewModel created by the XAML BindingContext, so it
            // exists only after InitializeComponent; setting Id earlier would fail.
            viewModel.Id = id;
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            var m = await viewModel.Auth(viewModel.Id, Code.Text);
            // Only status 200 closes the page; any other status shows the server's message and
            // keeps the screen open for another try.
            if(m.Status == 200)
            {
                await DisplayAlert("Informacja", m.Data, "Ok");
                await Navigation.PopAsync();
            }
            else
                await DisplayAlert("Informacja", m.Data, "Ok");
        }

        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            var m = await viewModel.AuthAgain(viewModel.Id);
            await DisplayAlert("Informacja", m.Data, "Ok");
        }
    }
}
