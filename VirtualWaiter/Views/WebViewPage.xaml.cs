/*
 * Shows the given source in a web view titled with that source string, loading it through an
 * embedded document viewer on Android, and toggles a loading label during navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WebViewPage : ContentPage
	{
		public WebViewPage (string source)
		{
			InitializeComponent ();
            Title = source;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    webView.Source = source;
                    break;
                case Device.Android:
                    // On Android the web view loads the Google Drive embedded viewer, passing the
                    // source as its url parameter.
                    webView.Source = "https://drive.google.com/viewerng/viewer?embedded=true&url=" + source;
                    break;
                default:
                    webView.Source = source;
                    break;
            }
        }

        void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The label stays visible until the matching navigated event hides it.
            labelLoading.IsVisible = true;
        }

        void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            labelLoading.IsVisible = false;
        }
    }
}
