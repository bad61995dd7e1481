/*
 * Lists the current user's saved addresses and lets the user open or delete one, with the same
 * steps as the address part of UserAccountInfoViewModel. LoadUserAddresses fills Addresses from
 * the user-info API call, ExecuteDeleteCommand deletes an entry on the server and then locally,
 * and ExecuteGoToDetailCommand opens the chosen entry. All three share the inherited IsBusy flag,
 * so only one runs at a time and any started meanwhile returns immediately.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Views;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class UserAddressesViewModel : ShellNavigationViewModel
    {
        public UserAddressesViewModel()
        {
            GoToDetailCommand = new Command((p) => ExecuteGoToDetailCommand(p));
            DeleteCommand = new Command((p) => ExecuteDeleteCommand(p));
        }

        public ObservableCollection<AddressModel> Addresses { get; set; } = new ObservableCollection<AddressModel>();

        public ICommand GoToDetailCommand { get; protected set; }
        public ICommand DeleteCommand { get; protected set; }


        /// <summary>
        /// Expects the tapped AddressModel as the parameter. A null response from
        /// DeleteAddressAsync shows the error and keeps the item. Any other response removes it
        /// from Addresses without reloading from the server.
        /// </summary>
        private async void ExecuteDeleteCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var item = p as AddressModel;
                if (item != null)
                {
                    var response = await HttpConnection.DeleteAddressAsync(item.Id);
                    if (response == null)
                    {
                        await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
                        return;
                    }

                    Addresses.Remove(item);
                    await Application.Current.MainPage.DisplayAlert(GetResource("success"), GetResource("deletedAddress"), GetResource("ok"));
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task LoadUserAddresses()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // The id comes from the locally stored user. The list is cleared only after a
                // non-null response, so on failure the previous entries stay visible.
                var userId = DatabaseHelper.GetCurrentUser().UserId;
                var response = await HttpConnection.GetUserInfoAsync(userId);
                if (response != null)
                {
                    Addresses.Clear();
                    // Each server address maps to one AddressModel. An address with no Id makes
                    // Value throw, which stops the loop partway and shows the generic alert.
                    foreach (var add in response.UserData.Addresses)
                    {
                        Addresses.Add(new AddressModel
                        {
                            Id = add.Id.Value,
                            Name = add.Name,
                            Surname = add.Surname,
                            City = add.City,
                            Street = add.Street,
                            PostCode = add.Postcode,
                            BuildingNumber = add.BuildingNumber,
                            PhoneNumber = add.Phone,
                            Floor = add.Floor,
                            LabelText = $"{add.Name} {add.Surname}, {add.Street} {add.BuildingNumber}, {add.Postcode} {add.City}"
                        });
                    }
                    await Task.Delay(10);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Pushes AddAddressPage with the selected item. Exceptions are rethrown after finally
        /// clears IsBusy, instead of being shown as an alert.
        /// </summary>
        private async void ExecuteGoToDetailCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var item = p as AddressModel;
                if (item != null)
                    await Shell.Current.Navigation.PushAsync(new AddAddressPage(item));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
