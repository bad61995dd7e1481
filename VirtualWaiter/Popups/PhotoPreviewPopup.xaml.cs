/*
 * Popup page that previews one image: the constructor passes the image source to the page's view
 * model, whose Init runs each time the popup appears, and the back button closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using VirtualWaiter.ViewModels;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoPreviewPopup : PopupPage
    {
        public PhotoPreviewPopup(string imageSource)
        {
            InitializeComponent();

            viewModel.ImageSource = imageSource;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            viewModel.Init();
        }
        protected override bool OnBackButtonPressed()
        {
            if (IsBusy) return true;
            IsBusy = true;
            try
            {
                PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
            // Returning true keeps the platform from also handling the back press.
            return true;
        }
    }
}
