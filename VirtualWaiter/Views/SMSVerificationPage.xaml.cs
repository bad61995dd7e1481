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
            // Stores the id so the Auth and AuthAgain calls below send it.
            viewModel.Id = id;
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            // Sends the stored id with the typed code, and only a Status of 200 counts as success.
            var response = await viewModel.Auth(viewModel.Id, Code.Text);
            if(response.Status == 200)
            {
                await DisplayAlert("Informacja", response.Data, "Ok");
                // The page closes only after a successful confirmation, so on failure the user
                // stays here to retry or resend.
                await Navigation.PopAsync();
            }
            else
                await DisplayAlert("Informacja", response.Data, "Ok");
        }

        private async void ResendButton_Clicked(object sender, EventArgs e)
        {
            var response = await viewModel.AuthAgain(viewModel.Id);
            // The server's message is shown whatever the status.
            await DisplayAlert("Informacja", response.Data, "Ok");
        }
    }
}
