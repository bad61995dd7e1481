/*
 * Holds only the logout command for the user tabs. It runs the inherited LogoutUserCommand with
 * the given parameter and then pushes LogoutPage, without any IsBusy check.
 */
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Views;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class UserTabbedViewModel : ShellNavigationViewModel
    {
        public ICommand WylogujCommand { get; protected set; }
        public UserTabbedViewModel()
        {
            WylogujCommand = new Command((p) => Wyloguj(p));
        }

        private void Wyloguj(object p)
        {
            LogoutUserCommand.Execute(p);
            Shell.Current.Navigation.PushAsync(new LogoutPage());
        }
    }
}
