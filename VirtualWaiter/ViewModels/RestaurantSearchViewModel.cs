/*
 * View model for a shell location search page. Entered text is geocoded, the first match is
 * reverse-geocoded, and each distinct "locality, street" label goes into RecentItems. Choosing an
 * entry pops the shell page, then raises SearchClicked with the entry's placemark and name.
 * LoadAsync offers a single device-position entry, but only when Placemark already carries a
 * street. IsBusy keeps a search from starting while another one is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using VirtualWaiter.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
	public class RestaurantSearchViewModel : ShellNavigationViewModel
    {
        #region Properties
        public ObservableCollection<SearchItemModel> RecentItems { get; set; } = new ObservableCollection<SearchItemModel>();
        public ObservableCollection<SearchItemModel> MyGeolocations { get; set; } = new ObservableCollection<SearchItemModel>();
        #endregion

        #region members
        bool isGeolocationVisible;
        string listHeader;

        public bool IsGeolocationVisible
        {
            get => isGeolocationVisible;
            set
            {
                isGeolocationVisible = value;
                OnPropertyChanged(nameof(IsGeolocationVisible));
            }
        }

        public string ListHeader
        {
            get => listHeader;
            set
            {
                listHeader = value;
                OnPropertyChanged(nameof(ListHeader));
            }
        }

        /// <summary>
        /// Consulted only by LoadAsync to decide whether the device-position entry is offered; it
        /// is set from outside this class.
        /// </summary>
        Placemark placemark;

        public Placemark Placemark
        {
            get => placemark;
            set
            {
                placemark = value;
                OnPropertyChanged(nameof(Placemark));
            }
        }

        string searchText;

        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        #endregion

        #region Commands
        public ICommand ItemSelectedCommand { get; protected set; }

        public ICommand SearchCommand { get; protected set; }
        #endregion

        #region Events

        public event EventHandler<SearchedLocationEventArgs> SearchClicked;
        #endregion

        public RestaurantSearchViewModel()
        {
            ItemSelectedCommand = new Command(p => ExecuteItemSelectedCommand(p));
            SearchCommand = new Command(p => ExecuteSearchCommand(p));
        }

        /// <summary>
        /// The shell pop is awaited before SearchClicked fires, so subscribers act after the
        /// previous page is back on screen.
        /// </summary>
        async void ExecuteItemSelectedCommand(object p)
        {
            var searchItemModel = p as SearchItemModel;
            await Shell.Current.Navigation.PopAsync();
            SearchClicked?.Invoke(this, new SearchedLocationEventArgs() { Placemark = searchItemModel.Placemark, Name = searchItemModel.Name });
        }

        /// <summary>
        /// Only the first geocoded location for the text is used. The suggestion list is replaced
        /// only after such a location is found, so empty input or an unmatched text returns early
        /// and leaves the old suggestions. Those early returns still reach finally and reset
        /// IsBusy.
        /// </summary>
        public async void ExecuteSearchCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (p.ToString() is string arg)
                {
                    if (string.IsNullOrEmpty(arg))
                        return;

                    var locations = await Geocoding.GetLocationsAsync(arg);
                    var address = locations?.FirstOrDefault();

                    if (address == null)
                        return;

                    IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(address);
                    RecentItems.Clear();
                    ListHeader = GetResource("suggestions");
                    StringBuilder sb = new StringBuilder();
                    // Labels take the form "Locality, Thoroughfare", falling back to the locality
                    // when there is no street: Town and Main St give "Town, Main St".
                    // Whitespace-only labels are dropped, and a repeated label keeps the placemark
                    // that came first.
                    foreach (Placemark item in placemarks)
                    {
                        sb.Clear();
                        sb.Append(item.Locality);

                        if (!string.IsNullOrEmpty(item.Thoroughfare))
                        {
                            sb.Append(", ");
                            sb.Append(item.Thoroughfare);
                        }

                        string label = sb.ToString();

                        if (!string.IsNullOrWhiteSpace(label))
                        {
                            var labelExists = RecentItems.FirstOrDefault(x => x.Name == label);

                            if (labelExists == null)
                            {
                                RecentItems.Add(new SearchItemModel()
                                {
                                    Name = label,
                                    Placemark = item,
                                    IsSearched = true,
                                    IsTrashVisible = false
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

                await App.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Empties MyGeolocations, and requests location permission only if Placemark has a
        /// non-empty Thoroughfare. One entry is added only when permission is granted, a last known
        /// position exists and a placemark is found for it. On any other path IsGeolocationVisible
        /// is untouched, except that it becomes false when no street is known. RecentItems is
        /// cleared last.
        /// </summary>
        public async void LoadAsync()
        {
            try
            {
                MyGeolocations.Clear();
                string location = string.Empty;
                if (Placemark != null && !string.IsNullOrEmpty(Placemark.Thoroughfare))
                {
                    if (!string.IsNullOrEmpty(Placemark.Thoroughfare))
                        location = Placemark.Thoroughfare + ", " + Placemark.Locality;
                    else location = Placemark.Locality ?? "";
                }

                if (string.IsNullOrEmpty(location))
                {
                    IsGeolocationVisible = false;
                }
                else
                {
                    var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                    if (status == PermissionStatus.Granted)
                    {
                        var lastKnownLocation = await Geolocation.GetLastKnownLocationAsync();

                        if (lastKnownLocation != null)
                        {
                            var placemark = (await Geocoding.GetPlacemarksAsync(lastKnownLocation)).FirstOrDefault();

                            if (placemark != null)
                            {
                                // The entry's text and placemark are both those found for the
                                // device position.
                                string finalLocation = placemark.Locality + ", " + placemark.Thoroughfare;
                                // The locality and street are concatenated unchecked, so a missing
                                // street yields a label ending in a comma.
                                MyGeolocations.Add(new SearchItemModel()
                                {
                                    Name = finalLocation,
                                    Placemark = placemark
                                });
                                IsGeolocationVisible = true;
                            }
                        }
                    }
                }

                RecentItems.Clear();
                ListHeader = GetResource("suggestions");
            }
            catch(Exception)
            {
                await App.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
        }
    }
}
