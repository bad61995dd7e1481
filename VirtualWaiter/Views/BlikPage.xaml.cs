/*
 * Shows an online payment page in an embedded web view and reacts to where it lands. The
 * constructor loads one of two hosted payment pages, picked by type. Each finished navigation
 * hides the loading label. Once the source URL points at the API's payments callback, the page
 * reads the body text, shows a success or error alert, then pops back to the root page. IsBusy
 * stops overlapping navigation events from running this check at the same time.
 */
using System;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlikPage : ContentPage
    {
        public BlikPage(string token, string type)
        {
            InitializeComponent();

            // The comparison is case-sensitive. Any other value leaves the web view without a
            // source, and a null type throws.
            if (type.Equals("p24"))
            {
                this.webView.Source = "https://secure.przelewy24.pl/trnRequest/" + token;
            }
            else if (type.Equals("tpay"))
            {
                this.webView.Source = "https://secure.tpay.com/?gtitle=" + token;
            }
        }

        async void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            if(IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                this.labelLoading.IsVisible = false;

                // If the source is not a URL source, the cast gives null, the Url access throws,
                // and the catch shows the generic error alert.
                if ((this.webView.Source as UrlWebViewSource).Url.Contains(BaseViewModel.HttpConnection.CurrentApiUrl + "/payments/callback"))
                {
                    var response = await this.webView.EvaluateJavaScriptAsync("document.body.innerHTML");

                    // The body is matched as plain text. A body with neither word shows no alert
                    // but still returns to the root page.
                    if (response?.Contains("true") == true)
                    {
                        this.webView.IsVisible = false;
                        await Shell.Current.DisplayAlert(ShellNavigationViewModel.GetResource("success"),
                            ShellNavigationViewModel.GetResource("paymentSuccess"),
                            ShellNavigationViewModel.GetResource("ok"));
                    }
                    else if (response?.Contains("false") == true)
                    {
                        this.webView.IsVisible = false;
                        await Shell.Current.DisplayAlert(ShellNavigationViewModel.GetResource("error"),
                            ShellNavigationViewModel.GetResource("paymentOnlineError"),
                            ShellNavigationViewModel.GetResource("ok"));
                    }

                    await (Shell.Current as AppShell).Navigation.PopToRootAsync();
                }
            }
            catch(Exception)
            {
                await Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"),
                    ShellNavigationViewModel.GetResource("oops"),
                        ShellNavigationViewModel.GetResource("ok"));
            }
            finally
            {
                // Clearing IsBusy in finally means an exception cannot block later navigations.
                IsBusy = false;
            }
        }

        void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Hidden again when the navigation finishes.
            this.labelLoading.IsVisible = true;
        }

        /// <summary>
        /// Lets the user leave the payment before the callback is reached.
        /// </summary>
        async void ToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            await (Shell.Current as AppShell).Navigation.PopToRootAsync();
        }
    }
}
