/*
 * Shows the signed-in user's profile and saved addresses, loading both from the web API by the
 * user id kept in the local database and sending phone edits back. Login, Email, Phone, Id and
 * CzyAktywne all read and write one private UserModel, and each setter raises a change notice so
 * bound views refresh. Every handler and loader except Wyloguj checks the inherited IsBusy flag,
 * sets it and clears it in finally, so while one request runs, the others return at once. Most
 * failures go to debug output and end in a generic alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Models.SQLite;
using Xamarin.Forms;
using VirtualWaiter.Views;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Popups;

namespace VirtualWaiter.ViewModels
{
   public class UserAccountInfoViewModel : ShellNavigationViewModel
    {
        public UserAccountInfoViewModel()
        {
            // Each command only forwards its parameter to a private handler, and the async void
            // handlers hand control back to the caller at their first await.
            UpdateUserCommand = new Command((p) => ExecuteUpdateUserCommand(p));
            WeryfikujCommand = new Command((p) => ExecuteWeryfikujCommand(p));
            GoToDetailCommand = new Command((p) => ExecuteGoToDetailCommand(p));
            DeleteCommand = new Command((p) => ExecuteDeleteCommand(p));
            WylogujCommand = new Command((p) => Wyloguj(p));
        }

        private async void ExecuteWeryfikujCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // The long UserId from the backing model is narrowed to int with an unchecked cast
                // for the page constructor, so it carries the server's id only after LoadUserData
                // has set Id.
                await Shell.Current.Navigation.PushAsync(new SMSVerificationPage((int)this.model.UserId));


            }
            catch (Exception)
            {
                // A failed push is dropped without any alert, and finally still clears IsBusy.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Backing store for the profile properties: LoadUserData fills it through the setters, and
        /// ExecuteUpdateUserCommand reads Phone from it.
        /// </summary>
        private readonly UserModel model = new UserModel();
        public string Login
        {
            get => this.model.Login;
            set
            {
                this.model.Login = value;
                OnPropertyChanged("Login");
            }
        }

        public string Email
        {
            get => this.model.Email;
            set
            {
                this.model.Email = value;
                OnPropertyChanged("Email");
            }
        }

        public string Phone
        {
            get => this.model.Phone;
            set
            {
                this.model.Phone = value;
                OnPropertyChanged("Phone");
            }
        }

        public long Id
        {
            get => this.model.UserId;
            set
            {
                this.model.UserId = value;
                OnPropertyChanged("Id");
            }
        }

        public long CzyAktywne
        {
            get => this.model.CzyAktywne;
            set
            {
                this.model.CzyAktywne = value;
                OnPropertyChanged("CzyAktywne");
            }
        }
        /// <summary>
        /// LoadUserData sets this to true exactly when CzyAktywne is 0, so Activated 0 gives true
        /// and 1 gives false. Assigning CzyAktywne by itself does not update it.
        /// </summary>
        private bool czyAktywneNegative;

        public bool CzyAktywneNegative
        {
            get => this.czyAktywneNegative;
            set
            {
                this.czyAktywneNegative = value;
                OnPropertyChanged("CzyAktywneNegative");
            }
        }

        public ICommand UpdateUserCommand { get; protected set; }
        public ICommand WeryfikujCommand { get; protected set; }
        private async void ExecuteUpdateUserCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
               

                // Only the phone is sent, with spaces removed, so "600 123 456" becomes
                // "600123456". The id comes from the locally stored user, not from Id. If Phone is
                // null, Replace throws and the catch shows the generic alert.
                var response = await HttpConnection.UpdateUserAsync(new PutUserRequest
                {
                    Phone = Phone.Replace(" ", "")
                }, DatabaseHelper.GetCurrentUser().UserId);

                // There are three outcomes. Data present means success. Otherwise a non-empty
                // Details from the server is shown as it is. A null response, or one with neither,
                // gets the generic oops text.
                if (response != null && response.Data != null)
                 {
                    await Application.Current.MainPage.DisplayAlert(GetResource("success"), GetResource("userUpdated"), GetResource("ok"));
                  }
                  else if (response != null && !string.IsNullOrEmpty(response.Details))
                   {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), response.Details, GetResource("ok"));
                     }
                    else
                    {
                     await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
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

        #region Pobieranie danych z API

        /// <summary>
        /// Copies the current user's server data into the bound properties. With no locally stored
        /// user it does nothing, and a null response or missing UserData keeps the old values.
        /// </summary>
        public async Task LoadUserData()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                User user = DatabaseHelper.GetCurrentUser();
                if (user != null)
                {
                   
                    var response = await HttpConnection.GetUserInfoAsync(user.UserId);
                    if (response != null && response.UserData != null)
                    {
                        Login = response.UserData.Login;
                        Email = response.UserData.Email;
                        // A null phone is stored as "", so later Replace calls in
                        // ExecuteUpdateUserCommand get a string.
                        Phone = response.UserData.Phone ?? "";
                        // The assignments run in order, so if the server's Id has no value, Value
                        // throws after Login, Email and Phone are already updated, and the catch
                        // shows the generic alert.
                        Id = response.UserData.Id.Value;
                        CzyAktywne = response.UserData.Activated;
                        CzyAktywneNegative = CzyAktywne == 0 ? true : false;
                    }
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
        #endregion

        public ICommand WylogujCommand { get; protected set; }
        /// <summary>
        /// Runs the inherited logout command and then pushes LogoutPage. Unlike the other handlers,
        /// it neither checks nor sets IsBusy.
        /// </summary>
        private void Wyloguj(object p)
        {         
            LogoutUserCommand.Execute(p);       
            Shell.Current.Navigation.PushAsync(new LogoutPage());
        }


        #region Operacje na adresach

        /// <summary>
        /// LoadUserAddresses rebuilds this collection and ExecuteDeleteCommand shrinks it. Each
        /// Add, Remove and Clear raises a collection change for bound lists.
        /// </summary>
        public ObservableCollection<AddressModel> Addresses { get; set; } = new ObservableCollection<AddressModel>();
        public ICommand GoToDetailCommand { get; protected set; }
        public ICommand DeleteCommand { get; protected set; }

        // Usunięcie adresu ze strony i z bazy.
        private async void ExecuteDeleteCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // A parameter that is not an AddressModel does nothing.
                var item = p as AddressModel;
                if (item != null)
                {
                    // A null response shows the error and keeps the item, and the early return
                    // still runs finally. Any other response removes the item from this collection
                    // only, with no reload from the server.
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

        // Załadowanie wszystkich adresów użytkownika.
        public async Task LoadUserAddresses()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Uses the same user-info call as LoadUserData, keyed by the locally stored user's
                // id.
                var userId = DatabaseHelper.GetCurrentUser().UserId;
                var response = await HttpConnection.GetUserInfoAsync(userId);
                if (response != null)
                {
                    // Clear runs only after a non-null response, so a failed call keeps the
                    // previous list. If an address Id has no value, Value throws mid-loop, leaving
                    // only part of the new list, and the catch alerts.
                    Addresses.Clear();
                    foreach (var add in response.UserData.Addresses)
                    {
                        // LabelText follows the pattern "{Name} {Surname}, {Street}
                        // {BuildingNumber}, {Postcode} {City}". A null part prints as empty and
                        // leaves its spaces and commas in place.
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

        // Przejście do strony z danymi wybranego adresu.
        private async void ExecuteGoToDetailCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var item = p as AddressModel;
                // Opens AddAddressPage with the selected AddressModel. Any other parameter does
                // nothing.
                if (item != null)
                    await Shell.Current.Navigation.PushAsync(new AddAddressPage(item));
            }
            catch (Exception)
            {
                // The rethrow leaves this async void method after finally has cleared IsBusy, so
                // no alert is shown here.
                throw;
            }
            finally
            {
                IsBusy = false;
            }
            
        }


        #endregion

    }
}
