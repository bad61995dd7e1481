/*
 * Page that shows a notice to guest users each time it appears and keeps its URL editor from being
 * edited.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using VirtualWaiter.Helpers;

namespace VirtualWaiter.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserQRCodePage : ContentPage
	{
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// With no current user this yields false, so the notice stays hidden.
			if (DatabaseHelper.GetCurrentUser()?.IsGuest ?? false)
			{
				this.needUserLoggedView.IsVisible = true;
				return;
			}
			this.needUserLoggedView.IsVisible = false;
		}
		public UserQRCodePage()
		{
			InitializeComponent();
		}
		private void OnUrlEditorTextChanged(object sender, TextChangedEventArgs e)
		{
			// Changes from or to empty text pass, so the first fill of the URL stays; any other
			// edit is undone.
			if (e != null && !string.IsNullOrEmpty(e.OldTextValue) && !string.IsNullOrEmpty(e.NewTextValue) && e.OldTextValue != e.NewTextValue)
			{
				((Editor)sender).Text = viewModel.RegistrationUrl;
			}
		}
	}
}
