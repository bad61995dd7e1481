/*
 * Builds the app's tab bar in code after the XAML loads: the first tab is a navigation stack
 * rooted at the restaurant list page, followed by four placeholder content pages.
 */
using System;
using VirtualWaiter.ViewModels;
using VirtualWaiter.Views;
using VirtualWaiter.Views.TabbedVersion;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppTabbedPage : Xamarin.Forms.TabbedPage
    {
        public AppTabbedPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the dashboard tab title is read from this
            // page's Resources, and a missing key or a non-string value throws here.
            Children.Add(new NavigationPage(new RestaurantListTabbedPage()
            {
                IconImageSource = "dashbaordIcon.png",
                Title = (String)this.Resources["tabDashboardName"]
            }));
            // Tabs appear in the order they are added.
            Children.Add(new ContentPage { Title = "Content Page" });
            Children.Add(new ContentPage { Title = "Content Page" });
            Children.Add(new ContentPage { Title = "Content Page" });
            Children.Add(new ContentPage { Title = "Content Page" });
        }

        /// <summary>
        /// Returns the viewModel field as it stands; the constructor never assigns it.
        /// </summary>
        public ShellNavigationViewModel GetViewModel()
        {
            return viewModel;
        }
    }
}
