/*
 * Backs the checkout screen, where the customer picks a delivery method, delivery time, address
 * and payment method and then submits the cart as a bill. LoadAsync fetches today's opening hours
 * to build quarter-hour delivery slots. It then loads addresses, the user's contact data and the
 * active delivery and payment methods from the server in parallel. A QR scan fills TableNumber or
 * RoomNumber. The create-bill command runs Validate, turns the cart dishes into orders and posts
 * them. The commands, LoadAsync and both address loaders share the inherited IsBusy flag: each
 * returns at once while it is set and clears it in finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace VirtualWaiter.ViewModels
{
    public class DeliveryAndPaymentViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// Both lists are filled from server settings dictionaries by LoadDeliveryMethods and
        /// LoadPaymentMethods. Each entry's key becomes Type, which Validate and the bill request
        /// compare against fixed strings such as "card" or "delivery_address". Each entry's value
        /// becomes the displayed Name.
        /// </summary>
        public ObservableCollection<PaymentMethodModel> PaymentMethods { get; set; } = new ObservableCollection<PaymentMethodModel>();
        public ObservableCollection<DeliveryMethodModel> DeliveryMethods { get; set; } = new ObservableCollection<DeliveryMethodModel>();


        /// <summary>
        /// Addresses is rebuilt by ReloadAddresses and RefreshAddresses. DeliveryTimeItems is
        /// rebuilt by CreateDeliveryTimes and always starts with the ASAP entry.
        /// </summary>
        public ObservableCollection<AddressModel> Addresses { get; set; } = new ObservableCollection<AddressModel>();
        public ObservableCollection<DeliveryTimeModel> DeliveryTimeItems { get; set; } = new ObservableCollection<DeliveryTimeModel>();


        /// <summary>
        /// Starts as an empty string rather than null, and LoadUserData also maps a missing server
        /// value to an empty string, so Email is never null when it reaches the card-payment check
        /// or the order summary.
        /// </summary>
        private string email = string.Empty;

		public string Email
		{
			get => email;
			set 
			{ 
				email = value;
				OnPropertyChanged(nameof(Email));
			}
		}
        /// <summary>
        /// Filled from the profile by LoadUserData and overwritten from the chosen address by
        /// addressPickerSelectedIndexChanged, so whichever ran last wins. The value goes into the
        /// bill request and into Validate's check for cash with personal pickup.
        /// </summary>
        private string phoneNumber = string.Empty;

        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }
        /// <summary>
        /// CreateDeliveryTimes points this at the ASAP entry on every rebuild. That entry's Time is
        /// never assigned, so an ASAP order sends the default Time, while a slot sends its time of
        /// day.
        /// </summary>
        private DeliveryTimeModel selectedDeliveryTime;

        public DeliveryTimeModel SelectedDeliveryTime
        {
            get => selectedDeliveryTime;
            set
            {
                selectedDeliveryTime = value;
                OnPropertyChanged(nameof(SelectedDeliveryTime));
            }
        }

        /// <summary>
        /// Starts as an empty AddressModel rather than null. Until the user picks an address,
        /// Validate's null check therefore passes, and it is the empty-field check (building
        /// number, city, name, post code) that rejects a delivery_address order.
        /// </summary>
        private AddressModel selectedAddress = new AddressModel();

        public AddressModel SelectedAddress
        {
            get => selectedAddress;
            set
            {
                selectedAddress = value;
                OnPropertyChanged(nameof(SelectedAddress));
            }
        }
        /// <summary>
        /// Its Type decides what else Validate demands: an address for delivery_address, RoomNumber
        /// for delivery_room and TableNumber for delivery_table. A Type of delivery_personal_pickup
        /// also sets PersonalPickup in the request.
        /// </summary>
        private DeliveryMethodModel selectedDeliveryMethod;

        public DeliveryMethodModel SelectedDeliveryMethod
        {
            get => selectedDeliveryMethod;
            set
            {
                selectedDeliveryMethod = value;
                OnPropertyChanged(nameof(SelectedDeliveryMethod));
            }
        }



        /// <summary>
        /// A Type of card, card_tpay or card_p24 requires a valid Email. Cash combined with
        /// personal pickup requires a phone number.
        /// </summary>
        private PaymentMethodModel selectedPaymentMethod;


        public PaymentMethodModel SelectedPaymentMethod
        {
            get => selectedPaymentMethod;
            set
            {
                selectedPaymentMethod = value;
                OnPropertyChanged(nameof(SelectedPaymentMethod));
            }
        }

        /// <summary>
        /// Checked by Validate only for delivery_table, but sent as the request's TableNumber
        /// whatever delivery method is chosen.
        /// </summary>
        private string tableNumber;
        public string TableNumber
        {
            get => tableNumber;
            set
            {
                tableNumber = value;
                OnPropertyChanged(nameof(TableNumber));
            }
        }
        /// <summary>
        /// Sent as the request's RoomDelivery. Validate sets it to null for card payments unless
        /// the delivery method is delivery_room, and this happens before the request is built.
        /// </summary>
        private string roomNumber;
        public string RoomNumber
        {
            get => roomNumber;
            set
            {
                roomNumber = value;
                OnPropertyChanged(nameof(RoomNumber));
            }
        }
        private decimal summaryPrice;
        public decimal SummaryPrice
        {
            get => summaryPrice;
            set
            {
                summaryPrice = value;
                OnPropertyChanged(nameof(SummaryPrice));
            }
        }
        private string comment;
        public string Comment
        {
            get => comment;
            set
            {
                comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }
        /// <summary>
        /// Set by Validate when a card payment has an invalid Email. It is reset to empty at the
        /// start of every submit attempt, even one that is then turned away by IsBusy.
        /// </summary>
        private string emailValidError;
        public string EmailValidError
        {
            get => emailValidError;
            set
            {
                emailValidError = value;
                OnPropertyChanged(nameof(EmailValidError));
            }
        }
        private bool isDeliveryAddressErrorVisible;

        public bool IsDeliveryAddressErrorVisible
        {
            get => isDeliveryAddressErrorVisible;
            set
            {
                isDeliveryAddressErrorVisible = value;
                OnPropertyChanged(nameof(IsDeliveryAddressErrorVisible));
            }
        }
        private bool needUserLogin;
        public bool NeedUserLogin
        {
            get => needUserLogin;
            set
            {
                needUserLogin = value;
                OnPropertyChanged(nameof(NeedUserLogin));
            }
        }

        /// <summary>
        /// PlaceholderTextForPicker and IsPickerEnabled are always set together by the address
        /// loaders. At least one address gives the choose-address text and an enabled picker; none
        /// gives the no-addresses text and a disabled picker.
        /// </summary>
        private string placeholderTextForPicker;
        public string PlaceholderTextForPicker
        {
            get => placeholderTextForPicker;
            set
            {
                placeholderTextForPicker = value;
                OnPropertyChanged(nameof(PlaceholderTextForPicker));
            }
        }


        private bool isPickerEnabled;
        public bool IsPickerEnabled
        {
            get => isPickerEnabled;
            set
            {
                isPickerEnabled = value;
                OnPropertyChanged(nameof(IsPickerEnabled));
            }
        }
        public ICommand CreateAndSendBillCommand { get; protected set; }
        public ICommand ScanCodeCommand { get; protected set; }
        public ICommand GoToAddAddressPageCommand { get; protected set; }

        private bool isFirstLoad = true;
		public bool IsFirstLoad
		{
			get => isFirstLoad;
			set 
			{ 
				isFirstLoad = value;
				OnPropertyChanged(nameof(IsFirstLoad));
			}
		}

		/// <summary>
		/// Each command wraps an async void handler that Command does not await, so every handler
		/// guards itself with IsBusy and catches its own exceptions.
		/// </summary>
		public DeliveryAndPaymentViewModel()
        {
            CreateAndSendBillCommand = new Command((p) => ExecuteCreateAndSendBillCommand(p));
            ScanCodeCommand = new Command((p) => ExecuteScanCodeCommand(p));
            GoToAddAddressPageCommand = new Command((p) => ExecuteGoToAddAddressPageCommand(p));
        }

		/// <summary>
		/// Called when the address picker's selection changes. SelectedAddress must not be null
		/// here. The address's phone number replaces whatever LoadUserData put into PhoneNumber.
		/// </summary>
		public void addressPickerSelectedIndexChanged()
		{
			PhoneNumber = SelectedAddress.PhoneNumber;
		}



		/// <summary>
		/// The IsBusy guard keeps repeated taps from pushing several AddAddressPage instances while
		/// a push is in progress. A failed push shows the generic error.
		/// </summary>
		private async void ExecuteGoToAddAddressPageCommand(object p)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                await App.Current.MainPage.Navigation.PushAsync(new AddAddressPage());
            }
            catch (Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Populates the screen. A missing or empty list of days only shows the restaurant-closed
        /// alert: DeliveryTimeItems keeps its previous contents, and addresses, user data and both
        /// method lists are still loaded.
        /// </summary>
        public async Task LoadAsync()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {

                // Work times are requested for DateTime.Today. CreateDeliveryTimes combines them
                // with the current clock time.
                var openHours = await HttpConnection.GetWorkTimesAsync(DateTime.Today);

                if (openHours?.Data != null && openHours.Data.Days != null && openHours.Data.Days.Count > 0)
                {
                    CreateDeliveryTimes(openHours);

                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("alert"), ShellNavigationViewModel.GetResource("restaurantClosed"), ShellNavigationViewModel.GetResource("ok"));
                }

                // The four loads run concurrently. LoadUserData has no catch of its own, so its
                // exceptions surface through Task.WhenAll into the catch below. The two method
                // loaders report their own failures.
                await Task.WhenAll(ReloadAddresses(), LoadUserData(), LoadDeliveryMethods(), LoadPaymentMethods());

            }
            catch (Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Nothing happens when there is no current user or the user is a guest, so Email and
        /// PhoneNumber keep their values. Otherwise the server profile fills both, with nulls
        /// mapped to empty strings.
        /// </summary>
        private async Task LoadUserData()
        {
            var user = DatabaseHelper.GetCurrentUser();
            if (user != null && !user.IsGuest)
            {

                var data = await HttpConnection.GetUserInfoAsync(user.UserId);
                if (data != null && data.UserData != null)
                {
                    PhoneNumber = data.UserData.Phone ?? "";
                    Email = data.UserData.Email ?? "";
                }

            }
        }
        /// <summary>
        /// The list is cleared before the request, so after a failure the picker shows no delivery
        /// methods and only the alert appears.
        /// </summary>
        private async Task LoadDeliveryMethods()
        {
            try
            {
                DeliveryMethods.Clear();

                var data = await HttpConnection.GetSettingsAsync("rodzaje_dostawy");
                if (data != null && data.Data != null)
                {
                    foreach (var item in data.Data)
                    {
                        if (item.Dictionary != null)
                        {

                            foreach (var dic in item.Dictionary)
                            {
                                // The activity rule per key is as follows. A null
                                // Dictionary_IsActive disables every key, a key missing from it
                                // stays active, and a key present in it is active only when its
                                // value is 1. Example: Dictionary {a: X, b: Y} with
                                // Dictionary_IsActive {a: 0} adds only Y, with Type b.
                                bool IsActive = true;
                                if (item.Dictionary_IsActive == null)
                                {
                                    IsActive = false;
                                }
                                else
                                {
                                    if (item.Dictionary_IsActive.ContainsKey(dic.Key))
                                    {
                                        IsActive = item.Dictionary_IsActive[dic.Key] == 1;
                                    }
                                }
                                if (IsActive)
                                {
                                    // The key is the machine value that Validate compares and that
                                    // the bill request relies on. The value is the name the user
                                    // sees.
                                    DeliveryMethods.Add(new DeliveryMethodModel() { Name = dic.Value, Type = dic.Key });
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }
        }

        /// <summary>
        /// Applies the same activity rule as LoadDeliveryMethods to the payment settings. The
        /// resulting PaymentMethodModel types are what Validate checks against the card and cash
        /// values, and what the order summary uses to look up the name.
        /// </summary>
        private async Task LoadPaymentMethods()
        {
            try
            {

                PaymentMethods.Clear();

                var data = await HttpConnection.GetSettingsAsync("sposoby_platnosci");
                if (data != null && data.Data != null)
                {
                    foreach (var item in data.Data)
                    {
                        foreach (var dic in item.Dictionary)
                        {
                            bool IsActive = true;
                            if (item.Dictionary_IsActive == null)
                            {
                                IsActive = false;
                            }
                            else
                            {
                                if (item.Dictionary_IsActive.ContainsKey(dic.Key))
                                {
                                    IsActive = item.Dictionary_IsActive[dic.Key] == 1;
                                }
                            }

                            if (IsActive)
                            {
                                PaymentMethods.Add(new PaymentMethodModel() { Name = dic.Value, Type = dic.Key });
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }





        }

        /// <summary>
        /// Rebuilds the delivery time choices. The ASAP entry comes first. Then come quarter-hour
        /// slots starting one hour after the later of opening time and the current time rounded up
        /// to a quarter hour, and ending at the last day's end minus DeliveryTimeMargin.
        /// </summary>
        private void CreateDeliveryTimes(GetWorkTimesResponse openHours)
        {
            DeliveryTimeItems.Clear();


            DeliveryTimeItems.Add(new DeliveryTimeModel() { Name = GetResource("asap") });
            // Selecting ASAP before any early return means SelectedDeliveryTime is never null
            // after a rebuild, even when no slot can be generated.
            SelectedDeliveryTime = DeliveryTimeItems[0];
            if (openHours.Data.Days?.Count < 1)
            {
                return;
            }
            // The margin is parsed as an invariant-culture TimeSpan, so "01:00" gives one hour. A
            // null margin counts as parsed, with zero length. An unparsable margin leaves
            // delivery_time_margin_parsed false, so only ASAP is offered.
            var delivery_time_margin_parsed = TimeSpan.TryParse(openHours.Data.DeliveryTimeMargin, System.Globalization.CultureInfo.InvariantCulture, out var deliveryTimeMargin);

            if (openHours.Data.DeliveryTimeMargin == null)
            {
                delivery_time_margin_parsed = true;
                deliveryTimeMargin = new TimeSpan();
            }



            // Start comes from the first day and End from the last, so several day entries are
            // treated as one span. A null on either side stops slot generation.
            var start_of_day = openHours.Data.Days.FirstOrDefault().Start;
            var end_of_day = openHours.Data.Days.LastOrDefault().End;

            if (delivery_time_margin_parsed == true && start_of_day != null && end_of_day != null)
            {

                {
                    //calculate closest 15 minutes
                    int minutes = DateTime.Now.Minute;
                    int hour = DateTime.Now.Hour;
                    // Rounds up to the next quarter hour and ignores seconds. For example, 14:07
                    // gives 14:15, 14:20 gives 14:30, and 14:50 moves to the next hour at 14:00+1h
                    // = 15:00. An exact 14:00 or 14:15 stays unchanged.
                    if (minutes > 45)
                    {
                        hour += 1;
                        minutes = 0;
                    }
                    else if (minutes > 30)
                    {
                        minutes = 45;
                    }
                    else if (minutes > 15)
                    {
                        minutes = 30;
                    }
                    else if (minutes > 0)
                    {
                        minutes = 15;
                    }


                    // Built by adding hours to DateTime.Today, so hour 24 (from 23:46 or later)
                    // rolls over to the next midnight instead of throwing.
                    var calc = DateTime.Today.AddHours(hour).AddMinutes(minutes);
                    //if calc < start_of_day then use start_of_day

                    var current_time = (start_of_day.Value.DateTime > calc) ? start_of_day.Value.DateTime : calc;
                    // Adding the hour after choosing the later time means the first slot is at
                    // least one hour after opening and at least one hour after the rounded current
                    // time.
                    current_time += new TimeSpan(1, 0, 0);

                    //wyjeasnienie. DeliveryTimeMargin jest to czas przygotowania dania.
                    //Jeeli restauracja jest zamknieta o 22:00 a czas przygotowania jest na 1 godzine to ostani wiarygodny termin powinien byc na godzine wczesniej
                    //wiec 21:00.
                    var end_time_limiter = (end_of_day.Value.DateTime).Add(-deliveryTimeMargin);

                    // No slot is added when the first one is already past end_time_limiter.
                    while (current_time <= end_time_limiter)
                    {

                        // Worked example: now 14:20, opening 10:00, closing 22:00, margin 01:00.
                        // The first slot is 15:30 and the limiter is 21:00, giving 15:30, 15:45 …
                        // 21:00, which is 23 slots after ASAP. The comparison is inclusive, so a
                        // slot exactly at the limiter is kept. Name is formatted as "15:30", and
                        // Time keeps only the time of day.
                        DeliveryTimeItems.Add(new DeliveryTimeModel() { Name = current_time.TimeOfDay.ToString(@"hh\:mm", System.Globalization.CultureInfo.InvariantCulture), Time = current_time.TimeOfDay });
                        current_time += new TimeSpan(0, 15, 0);
                    }
                }

            }
        }

        /// <summary>
        /// Clears Addresses and refills it from the user's server profile, building LabelText as
        /// "Name Surname, Street Number, PostCode City"; Floor is stored but not shown. Returns at
        /// once, without touching the list, while IsBusy is set.
        /// </summary>
        public async Task ReloadAddresses()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                Addresses.Clear();

                var userId = DatabaseHelper.GetCurrentUser().UserId;
                var result = await HttpConnection.GetUserInfoAsync(userId);
                if (result != null && result.UserData != null)
                {
                    foreach (var item in result.UserData.Addresses)
                    {
                        Addresses.Add(new AddressModel()
                        {
                            BuildingNumber = item.BuildingNumber,
                            City = item.City,
                            Street = item.Street,
                            PostCode = item.Postcode,
                            Name = item.Name,
                            Surname = item.Surname,
                            PhoneNumber = item.Phone,
                            Floor = item.Floor,
                            LabelText = item.Name + " " + item.Surname + ", " + item.Street + " " + item.BuildingNumber + ", " + item.Postcode + " " + item.City
                        });
                    }
                }
                // The placeholder text and enabled state follow the count. This also applies when
                // the profile could not be read and the list stays empty.
                if (Addresses.Count > 0)
                {
                    PlaceholderTextForPicker = GetResource("chooseAddress");
                    IsPickerEnabled = true;
                }
				else
				{
                    PlaceholderTextForPicker = GetResource("noAddresses");
                    IsPickerEnabled = false;
                }


            }
            catch (Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

		/// <summary>
		/// Works like ReloadAddresses but replaces Addresses only when the server data differs, so
		/// an unchanged list keeps its existing item instances.
		/// </summary>
		public async Task RefreshAddresses()
		{
			if (IsBusy)
				return;
			IsBusy = true;
            bool needRefresh = false;
            // The server data is collected separately so that Addresses is not touched until the
            // comparison below decides.
            var loadedAddresses = new ObservableCollection<AddressModel>();
			try
			{
                
                var userId = DatabaseHelper.GetCurrentUser().UserId;
                var result = await HttpConnection.GetUserInfoAsync(userId);
                if (result != null && result.UserData != null)
                {
                    foreach (var item in result.UserData.Addresses)
                    {
                        loadedAddresses.Add(new AddressModel()
                        {
                            BuildingNumber = item.BuildingNumber,
                            City = item.City,
                            Street = item.Street,
                            PostCode = item.Postcode,
                            Name = item.Name,
                            Surname = item.Surname,
                            PhoneNumber = item.Phone,
                            Floor = item.Floor,
                            LabelText = item.Name + " " + item.Surname + ", " + item.Street + " " + item.BuildingNumber + ", " + item.Postcode + " " + item.City
                        });
                    }
                }

                // A different count is treated as a change without comparing fields. A failed
                // profile read yields zero loaded addresses, which empties a non-empty list.
                if (loadedAddresses.Count != Addresses.Count)
                {
                    Addresses.Clear();
                    foreach (var item in loadedAddresses)
                    {
                        Addresses.Add(item);
                    }
                    if (Addresses.Count > 0)
                    {
                        PlaceholderTextForPicker = GetResource("chooseAddress");
                        IsPickerEnabled = true;
                    }
                    else
                    {
                        PlaceholderTextForPicker = GetResource("noAddresses");
                        IsPickerEnabled = false;
                    }
                }
                else
                {
                    // With equal counts, items are compared position by position, so a reordering
                    // also counts as a change. Floor is not among the compared fields.
                    for (int i = 0; i < Addresses.Count; i++)
                    {
                        if (needRefresh)
                            break;
                        // string.Equals, so a field left empty (null) compares without throwing.
                        if (!(string.Equals(Addresses[i].BuildingNumber, loadedAddresses[i].BuildingNumber) &&
                              string.Equals(Addresses[i].City, loadedAddresses[i].City) &&
                              string.Equals(Addresses[i].Street, loadedAddresses[i].Street) &&
                              string.Equals(Addresses[i].PostCode, loadedAddresses[i].PostCode) &&
                              string.Equals(Addresses[i].Name, loadedAddresses[i].Name) &&
                              string.Equals(Addresses[i].Surname, loadedAddresses[i].Surname) &&
                              string.Equals(Addresses[i].PhoneNumber, loadedAddresses[i].PhoneNumber) &&
                              string.Equals(Addresses[i].LabelText, loadedAddresses[i].LabelText)))
                        {
                            needRefresh = true;
                            break;
                        }
                    }
                    // Replacing the list also resets the picker text and enabled state, exactly as
                    // in the count-mismatch branch.
                    if (needRefresh)
                    {
                        Addresses.Clear();
                        foreach (var item in loadedAddresses)
                        {
                            Addresses.Add(item);
                        }
                        if (Addresses.Count > 0)
                        {
                            PlaceholderTextForPicker = GetResource("chooseAddress");
                            IsPickerEnabled = true;
                        }
                        else
                        {
                            PlaceholderTextForPicker = GetResource("noAddresses");
                            IsPickerEnabled = false;
                        }
                    }
                }

                
				


			}
			catch (Exception)
			{
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Nothing happens if camera permission is refused. IsBusy covers only the permission
		/// request and the page push: the scan itself finishes later, in the event handler.
		/// </summary>
		private async void ExecuteScanCodeCommand(object p)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if ((await Permissions.RequestAsync<Permissions.Camera>()) == PermissionStatus.Granted)
                {
                    var scanner = new ZXingScannerPage() { IsScanning = true, IsAnalyzing = true, Title = GetResource("scanQrCode") };
                    await App.Current.MainPage.Navigation.PushAsync(scanner);


                    // A valid table code clears RoomNumber and a valid room code clears
                    // TableNumber, so at most one of them is set. The scanner page is closed after
                    // every scan, valid or not. ZXing raises this off the UI thread, once per frame
                    // that shows a code, so the first result stops the analysis and the rest runs
                    // on the UI thread.
                    scanner.OnScanResult += (scan) =>
                    {
                        scanner.IsAnalyzing = false;
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            // Only a decoded Type of exactly "table" or "room" is accepted. Any
                            // other type shows the invalid-code alert and leaves both numbers as
                            // they were.
                            var qrCode = QrCode.Read(scan.Text);

                            if (qrCode.Type == "table")
                            {
                                TableNumber = qrCode.Number;
                                RoomNumber = null;
                            }
                            else if (qrCode.Type == "room")
                            {
                                RoomNumber = qrCode.Number;
                                TableNumber = null;
                            }
                            else
                            {
                                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("invalidQrCode"), ShellNavigationViewModel.GetResource("ok")));
                            }
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await Xamarin.Forms.Shell.Current.Navigation.PopAsync());
                        });
                    };
                }
            }
            catch (System.Exception)
            {
                // An exception from the permission request or the navigation pops the top Shell
                // page without showing an alert.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await Xamarin.Forms.Shell.Current.Navigation.PopAsync());
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Validates the form, turns the cart into Order entries, posts the bill and opens the
        /// order summary. IsBusy blocks a second submit while one is in flight.
        /// </summary>
        private async void ExecuteCreateAndSendBillCommand(object p)
        {
            EmailValidError = string.Empty;
			if (IsBusy)
			    return;
			IsBusy = true;
			try
			{
				// Returning here still runs finally, so IsBusy is reset after a failed validation.
				if (!(await Validate()))
					return;
            
                var orders = new List<Order>();

                var userDishes = DatabaseHelper.GetAllUserDishesFromShoppingCard();

				foreach (var dish in userDishes)
				{
                    // A dish without BundleLabel becomes one order whose additions are all items
                    // of all its groups flattened into one list. For example, groups with 2 and 1
                    // items give 3 additions.
                    if (string.IsNullOrEmpty(dish.BundleLabel))
                    {
                        var order = new Order()
                        {
                            Additions = new List<Addition>(),
                            Dish = new Dish() { Id = dish.Id },
                            Quantity = dish.Count,
                        };

                        foreach (var group in dish.AdditionsGroup)
                        {
                            foreach (var addition in group.Items)
                            {
                                order.Additions.Add(new Addition() { Id = addition.Id, Type = addition.Type });
                            }

                        }
                        orders.Add(order);
                    }
                    else
                    {
						// A bundle becomes one order per bundled dish id, each with the bundle's
						// count and no additions. Ids [4, 7] with Count 2 give two orders of
						// quantity 2.
						foreach (var item in dish.BundleIds)
						{
                            var order = new Order()
                            {
                                Additions = new List<Addition>(),
                                Dish = new Dish() { Id = item },
                                Quantity = dish.Count
                            };

                            orders.Add(order);

                        }
                    }
				}

                // GamesPayment and Tip are always zero. DeliveryTime is null only when no delivery
                // time is selected.
                var request = new PostBillRequest()
                {
                    Orders = orders,
                    GamesPayment = 0,
                    Tip = 0,
                    PaidType = SelectedPaymentMethod.Type,
                    Comment = comment,
                    RoomDelivery = RoomNumber,
                    TableNumber = TableNumber,
                    PersonalPickup = (SelectedDeliveryMethod.Type == "delivery_personal_pickup"),
                    Phone = PhoneNumber,
                    DeliveryTime = SelectedDeliveryTime?.Time,


                };
                // Only delivery_address attaches an address, and by this point SelectedAddress has
                // passed Validate's field checks.
                if (SelectedDeliveryMethod.Type == "delivery_address")
                {
                    request.Address = new DeliveryAddress()
                    {
                        BuildingNumber = SelectedAddress.BuildingNumber,
                        City = SelectedAddress.City,
                        Name= SelectedAddress.Name,
                        Surname= SelectedAddress.Surname,
                        Street = SelectedAddress.Street,
                        PhoneNumber = SelectedAddress.PhoneNumber,
                        PostCode = SelectedAddress.PostCode                        
                    };
                }

				var result = await HttpConnection.PostCreateBillAsync(request);

				if (result != null && result.Data != null)
				{

                    // The payment name is looked up by the type the server returned. If no loaded
                    // method matches, PaidTypeName is left as received.
                    var payment = PaymentMethods.FirstOrDefault(x => x.Type == result.Data.PaidType);
                    if (payment != null)
                    {
                        result.Data.PaidTypeName = payment.Name;
                    }

                    // The delivery method name and Email come from this view model, so
                    // OrderSubmitPage can show them alongside the server data.
                    result.Data.DeliveryTypeName = SelectedDeliveryMethod.Name;
                    result.Data.Email = Email;

					//podsumowanie zamowienia 
                    await Xamarin.Forms.Shell.Current.Navigation.PushAsync(new OrderSubmitPage(result.Data), true);
                }
                else
				{
                    // The server's error text is shown as it is. With no response, or with no
                    // error text, the generic order-not-created message is used.
                    if (result != null && result.Error != null)
					{
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), result.Error, ShellNavigationViewModel.GetResource("ok"));
                    }
                    else
					{
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("orderNotCreated"), ShellNavigationViewModel.GetResource("ok"));
                    }
                  
					
				}

				
			}
			catch (System.Exception)
			{
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
			}
			finally
			{
				IsBusy = false;
			}


        }


        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: delivery method, then the
        /// data that method needs, then payment method, then e-mail for card payments, then phone
        /// for cash pickup. Every failure shows an alert except the e-mail one, which only sets
        /// EmailValidError.
        /// </summary>
        private async Task<bool> Validate()
        {

            if (SelectedDeliveryMethod == null || string.IsNullOrEmpty(SelectedDeliveryMethod.Type))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("alert"), ShellNavigationViewModel.GetResource("pleaseSelectDeliveryMethod"), ShellNavigationViewModel.GetResource("ok"));
                return false;
            }
            if (SelectedDeliveryMethod?.Type == "delivery_address")
            {
                if (SelectedAddress == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("alert"), ShellNavigationViewModel.GetResource("pleaseSelectDeliveryAddress"), ShellNavigationViewModel.GetResource("ok"));
                    return false;
                }

				// Street and surname are not required for delivery.
				if (string.IsNullOrEmpty(SelectedAddress.BuildingNumber) || string.IsNullOrEmpty(SelectedAddress.City) 
					|| string.IsNullOrEmpty(SelectedAddress.Name) || string.IsNullOrEmpty(SelectedAddress.PostCode))
				{
					await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("alert"), ShellNavigationViewModel.GetResource("invalidDeliveryAddress"), ShellNavigationViewModel.GetResource("ok"));
					return false;
				}
			}
            else if (SelectedDeliveryMethod?.Type == "delivery_room" && string.IsNullOrEmpty(RoomNumber))
            {
                // In this class room and table numbers are set only by the QR scan handler, so a
                // missing number is reported with the QR-code message.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("alert"), ShellNavigationViewModel.GetResource("invalidQrCode"), ShellNavigationViewModel.GetResource("ok"));
                return false;
            }
            else if (SelectedDeliveryMethod?.Type == "delivery_table" && string.IsNullOrEmpty(TableNumber))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("alert"), ShellNavigationViewModel.GetResource("invalidQrCode"), ShellNavigationViewModel.GetResource("ok"));
                return false;
            }

            if (SelectedPaymentMethod == null || string.IsNullOrEmpty(SelectedPaymentMethod.Type))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("alert"), ShellNavigationViewModel.GetResource("pleaseSelectPaymentMethod"), ShellNavigationViewModel.GetResource("ok"));
                return false;
            }

            if (SelectedPaymentMethod?.Type == "card" || SelectedPaymentMethod?.Type == "card_tpay" || SelectedPaymentMethod?.Type == "card_p24")
            {
                // Choosing a card payment clears RoomNumber unless the order goes to that room.
                if (SelectedDeliveryMethod?.Type != "delivery_room")
                    RoomNumber = null;
                // Only card payments require a valid Email; other payment methods submit with
                // whatever Email holds.
                if (RegexHelper.ValidEmailAddress(Email) == false)
                {
                    EmailValidError = ShellNavigationViewModel.GetResource("invalidEmail");
                    return false;
                }
            }

            if (SelectedPaymentMethod?.Type == "cash")
            {
                if (SelectedDeliveryMethod?.Type == "delivery_personal_pickup" || SelectedDeliveryMethod?.Type == "delivery_personal_pickup")
                {
                    // Only cash combined with personal pickup needs a phone number; other
                    // combinations pass without one.
                    if (string.IsNullOrEmpty(PhoneNumber))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("alert"), ShellNavigationViewModel.GetResource("weNeedPhone"), ShellNavigationViewModel.GetResource("ok"));
                        return false;
                    }
                }

            }
            return true;
        }



    }
}
