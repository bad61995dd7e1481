/*
 * Backs the table reservation form: it fetches the tables free on the chosen date, filters them by
 * party size, builds half-hour arrival slots from the opening hours, and posts the reservation.
 * Setting Date starts a new fetch of free tables. Setting PeopleCount refilters the last fetched
 * list, kept in tables, without a new request. LoadAsync is called on its own to build the time
 * slots and prefill the phone number. A fetch, refilter or submit that starts while another
 * operation holds IsBusy returns without doing anything.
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
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class TableReservationViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// Last list of free tables from the server, kept so a party-size change can refilter
        /// without a request; null until a fetch returns data.
        /// </summary>
        List<Table> tables;
        DateTime minDate;
        DateTime date;
        TableModel selectedTable;
        int peopleCount;
        DeliveryTimeModel selectedDeliveryTime;
        string phoneNumber;
        string firstName;
        string description;

        public DateTime MinDate
        {
            get => minDate; set
            {
                minDate = value;
                OnPropertyChanged(nameof(MinDate));
            }
        }
        public DateTime Date
        {
            get => date; set
            {
                date = value;
                OnPropertyChanged(nameof(Date));

                // Every assignment, including the one in the constructor, starts a fetch of free
                // tables for the new date; the fetch is not awaited, so the setter returns before
                // Items is refilled.
                ExecuteLoadReservationFreeCommand(null);
            }
        }
        public TableModel SelectedTable
        {
            get => selectedTable; set
            {
                selectedTable = value;
                OnPropertyChanged(nameof(SelectedTable));
            }
        }
        public int PeopleCount
        {
            get => peopleCount; set
            {
                peopleCount = value;
                OnPropertyChanged(nameof(PeopleCount));

                // Refilters the cached tables. If a fetch holds IsBusy at that moment, this call
                // is skipped, but the fetch itself reads PeopleCount only after its request
                // completes.
                ReloadTableList();
            }
        }
        public DeliveryTimeModel SelectedDeliveryTime
        {
            get => selectedDeliveryTime; set
            {
                selectedDeliveryTime = value;
                OnPropertyChanged(nameof(SelectedDeliveryTime));
            }
        }
        public string PhoneNumber
        {
            get => phoneNumber; set
            {
                phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }
        public string FirstName
        {
            get => firstName; set
            {
                firstName = value;
                OnPropertyChanged(nameof(FirstName));
            }
        }
        public string Description
        {
            get => description; set
            {
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        public ICommand LoadReservationFreeCommand { get; protected set; }
        public ICommand CreateReservationCommand { get; protected set; }
        public ObservableCollection<DeliveryTimeModel> DeliveryTimeItems { get; set; } = new ObservableCollection<DeliveryTimeModel>();
        public ObservableCollection<TableModel> Items { get; set; } = new ObservableCollection<TableModel>();

        public TableReservationViewModel()
        {
            LoadReservationFreeCommand = new Command(p => ExecuteLoadReservationFreeCommand(p));
            CreateReservationCommand = new Command(p => ExecuteCreateReservationCommand(p));
            MinDate = DateTime.Today;
            // Date is assigned before PeopleCount, so the reload triggered by PeopleCount = 1
            // finds either the fetch holding IsBusy or tables still null, and does nothing; the
            // fetch, if it runs, filters for 1 person.
            Date = DateTime.Today;
            PeopleCount = 1;
        }

        /// <summary>
        /// Requests the opening hours for Date and rebuilds the time slots only when at least one
        /// day comes back; otherwise the old slots stay. The phone number is then prefilled. Unlike
        /// the commands, it does not check IsBusy before starting.
        /// </summary>
        public async Task LoadAsync()
        {
            IsBusy = true;

            try
            {
                var result = await HttpConnection.GetWorkTimesAsync(Date);

                if (result?.Data != null && result.Data.Days != null && result.Data.Days.Count > 0)
                {
                    CreateReservationTimes(result);
                }

                await LoadUserData();
            }
            catch (Exception)
            {
                // Any failure leaves the time slots and phone number as they were.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Does nothing while no API address is set. Items is cleared before the request, so after
        /// an error or an empty response the list stays empty; tables is replaced only when data
        /// arrives.
        /// </summary>
        private async void ExecuteLoadReservationFreeCommand(object p)
        {
            if (string.IsNullOrEmpty(HttpConnection.CurrentApiUrl))
                return;

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Items.Clear();

                var result = await HttpConnection.GetReservationFree(Date.ToString("yyyy-MM-dd"));

                if (result != null && result.Data != null)
                {
                    tables = result.Data;

                    foreach (var item in result.Data)
                    {
                        // A table is kept when it seats at least PeopleCount: 4 people keep tables
                        // for 4 and 6 and drop one for 2, and a count of 0 keeps every table. A
                        // table without an Id throws and ends in the error alert.
                        if (PeopleCount <= item.PeopleNumber || PeopleCount == 0)
                        {
                            Items.Add(new TableModel()
                            {
                                Id = item.Id.Value,
                                Name = item.Name,
                            });
                        }
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
                }
            }
            catch (Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Applies the same filter as the fetch, but to the cached tables. The early return for a
        /// null list still runs finally, so IsBusy is cleared again.
        /// </summary>
        public async void ReloadTableList()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (tables == null)
                    return;

                Items.Clear();

                foreach (var item in tables)
                {
                    if (PeopleCount <= item.PeopleNumber || PeopleCount == 0)
                    {
                        Items.Add(new TableModel()
                        {
                            Id = item.Id.Value,
                            Name = item.Name,
                        });
                    }
                }
            }
            catch(Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void ExecuteCreateReservationCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Only the table is checked; a null SelectedDeliveryTime or a time without a value
                // throws while the request is built, which ends in the generic alert.
                if (SelectedTable != null)
                {
                    // Start is sent as a local date and time string, e.g. 2024-05-10 18:30:00; a
                    // slot after midnight falls on the next day.
                    var request = new PostCreateReservationRequest()
                    {
                        UserId = DatabaseHelper.GetCurrentUser().UserId,
                        TableId = SelectedTable.Id,
                        Start = Date.Date.Add(SelectedDeliveryTime.Time.Value).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                        PeopleNumber = PeopleCount,
                        FirstName = FirstName,
                        PhoneNumber = PhoneNumber,
                        Description = Description
                    };

                    var result = await HttpConnection.PostCreateReservationAsync(request);

                    // Any non-null Data in the response counts as success; a null response or null
                    // Data shows the generic alert.
                    if (result != null && result.Data != null)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("success"), GetResource("reservationSent"), GetResource("ok"));
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("oops"), GetResource("ok"));
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("needSelectTable"), GetResource("ok"));
                }
            }
            catch (System.Exception)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Works only for a signed-in, non-guest user: the phone number is taken from the server
        /// profile, or set to an empty string when the profile has none. The other form fields are
        /// left untouched.
        /// </summary>
        private async Task LoadUserData()
        {
            var currentUser = DatabaseHelper.GetCurrentUser();

            if (currentUser != null && !currentUser.IsGuest)
            {
                var userInfoResponse = await HttpConnection.GetUserInfoAsync(currentUser.UserId);

                if(userInfoResponse != null && userInfoResponse.UserData != null)
                {
                    PhoneNumber = userInfoResponse.UserData.Phone ?? "";
                }
            }
        }

        /// <summary>
        /// Replaces DeliveryTimeItems with half-hour slots that end three hours past the last day's
        /// end; the list is left empty when either the first start or the last end is missing.
        /// </summary>
        private void CreateReservationTimes(GetWorkTimesResponse openHours)
        {
            DeliveryTimeItems.Clear();

            if (openHours.Data.Days?.Count < 1)
                return;

            var firstDayStartTime = openHours.Data.Days.FirstOrDefault().Start;
            var lastDayEndTime = openHours.Data.Days.LastOrDefault().End;

            if (firstDayStartTime.HasValue && lastDayEndTime.HasValue)
            {
                var minutes = DateTime.Now.Minute;
                var hour = DateTime.Now.Hour;

                // Rounds the current time up to a half hour: 14:40 becomes 15:00, 14:10 becomes
                // 14:30 and 14:00 stays. At 23:40 the hour becomes 24, which AddHours carries into
                // the next day.
                if (minutes > 30)
                {
                    hour++;
                    minutes = 0;
                }
                else if (minutes > 0)
                {
                    minutes = 30;
                }

                var currentTime = DateTime.Today.AddHours(hour).AddMinutes(minutes);
                // For a later Date the slots begin at opening time; for today they begin at the
                // later of the rounded time and opening time.
                var time = Date.Date > currentTime.Date ? firstDayStartTime.Value.DateTime : (currentTime > firstDayStartTime.Value.DateTime ? currentTime : firstDayStartTime.Value.DateTime);

                // Example for today at 14:10, with hours of 12:00 to 22:00 on the same day: time
                // is 14:30, so the first slot is 15:30 and maxTime is 01:00 the next day. Slots
                // then run 15:30, 16:00 and on through 01:00 inclusive.
                time += new TimeSpan(1, 0, 0);
                var maxTime = lastDayEndTime.Value.DateTime.Add(TimeSpan.FromHours(3));

                // No slot is added when the start time is already past maxTime.
                while (time <= maxTime)
                {
                    DeliveryTimeItems.Add(new DeliveryTimeModel()
                    {
                        Name = time.TimeOfDay.ToString(@"hh\:mm", System.Globalization.CultureInfo.InvariantCulture),
                        // Counted from the start of the opening day, so a slot after midnight
                        // keeps its day.
                        Time = time - firstDayStartTime.Value.Date
                    });

                    time += new TimeSpan(0, 30, 0);

                }
            }
        }
    }
}
