/*
 * Code-behind for a settings page whose layout is compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using VirtualWaiter.ViewModels;

namespace VirtualWaiter.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
		public SettingsPage()
		{
			// Builds the XAML-declared controls, so named elements exist only after this call.
			InitializeComponent();
		}
	}
}
