/*
 * Backs the address form: each field property writes into one private AddressModel and raises a
 * change notice so bindings refresh. SaveCommand runs ExecuteSaveCommand, which checks the
 * required fields, copies the properties into a PostAddressesRequest and sends it through the
 * shared HttpConnection, choosing update by Id or add according to IsEditMode. The caller must set
 * IsEditMode and Id before an edit is saved, since nothing in this class changes them.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    /// <summary>
    /// Address form: adds a new address of the signed-in user, or in edit mode changes the address
    /// with this Id, then goes back to the previous page.
    /// </summary>
    public class AddAddressViewModel : ShellNavigationViewModel
    {
        public AddAddressViewModel()
        {
            SaveCommand = new Command((p) => ExecuteSaveCommand(p));
        }

        /// <summary>
        /// Holds every form value; the properties only forward to it, so the request built on save
        /// reads the same values the view shows.
        /// </summary>
        private readonly AddressModel model = new AddressModel();

        /// <summary>
        /// Read only at save time, where it picks both the HTTP call and the success text; it
        /// raises no change notice.
        /// </summary>
        public bool IsEditMode { get; set; }

        public long Id
        {
            get => this.model.Id;
            set => this.model.Id = value;
        }

        public string Name
        {
            get => this.model.Name;
            set
            {
                this.model.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Surname
        {
            get => this.model.Surname;
            set
            {
                this.model.Surname = value;
                OnPropertyChanged("Surname");
            }
        }

        public string City
        {
            get => this.model.City;
            set
            {
                this.model.City = value;
                OnPropertyChanged("City");
            }
        }

        public string PostCode
        {
            get => this.model.PostCode;
            set
            {
                this.model.PostCode = value;
                OnPropertyChanged("PostCode");
            }
        }

        public string Street
        {
            get => this.model.Street;
            set
            {
                this.model.Street = value;
                OnPropertyChanged("Street");
            }
        }

        public string BuildingNumber
        {
            get => this.model.BuildingNumber;
            set
            {
                this.model.BuildingNumber = value;
                OnPropertyChanged("BuildingNumber");
            }
        }

        public string Floor
        {
            get => this.model.Floor;
            set
            {
                this.model.Floor = value;
                OnPropertyChanged("Floor");
            }
        }

        /// <summary>
        /// Sent as the request's Phone field.
        /// </summary>
        public string PhoneNumber
        {
            get => this.model.PhoneNumber;
            set
            {
                this.model.PhoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        /// <summary>
        /// One message shown under every field; empty when the form is valid.
        /// </summary>
        private string validationMessage;
        public string ValidationMessage
        {
            get => this.validationMessage;
            set
            {
                this.validationMessage = value;
                OnPropertyChanged("ValidationMessage");
            }
        }

        public ICommand SaveCommand { get; protected set; }

        /// <summary>
        /// Name, city, postcode and building number are required, the same fields checkout needs
        /// in a delivery address. Data in the reply means success; otherwise the server's Details
        /// text is shown when given, else a generic message.
        /// </summary>
        private async void ExecuteSaveCommand(object p)
        {
            // A second tap while a save is still running returns here, so one address is not sent
            // twice.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Whitespace counts as missing, so a City of "  " fails, while Surname, Street,
                // Floor and phone may stay empty. Setting string.Empty clears an earlier message
                // once the form passes.
                ValidationMessage = string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(City)
                    || string.IsNullOrWhiteSpace(PostCode) || string.IsNullOrWhiteSpace(BuildingNumber) ? GetResource("required") : string.Empty;
                // This return still runs the finally block, so IsBusy is reset.
                if (!string.IsNullOrEmpty(ValidationMessage))
                    return;

                var request = new PostAddressesRequest
                {
                    Name = Name,
                    Surname = Surname,
                    City = City,
                    Postcode = PostCode,
                    Street = Street,
                    BuildingNumber = BuildingNumber,
                    Floor = Floor,
                    Phone = PhoneNumber
                };

                var response = IsEditMode ? await HttpConnection.UpdateAddressAsync(request, Id) : await HttpConnection.PostAddAddressAsync(request);

                // A null reply falls through to the generic message, as does a reply with neither
                // Data nor Details.
                if (response != null && response.Data != null)
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("success"), GetResource(IsEditMode ? "editedAddress" : "addressAdded"), GetResource("ok"));
                    // The pop waits until the alert is dismissed, because DisplayAlert is awaited.
                    await Shell.Current.Navigation.PopAsync();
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
                // Network or parsing failures end here with the generic message instead of
                // escaping the async void method, where no caller could catch them.
                Debug.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
