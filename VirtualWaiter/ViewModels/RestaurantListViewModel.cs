/*
 * Backs a restaurant list screen: it finds the device location or takes one picked on a search
 * page, asks the server for nearby restaurants, and turns each result into a display model shown
 * in Items, with open restaurants first. The inherited IsBusy flag is shared by geolocation,
 * search, opening the search page and restaurant selection, so each of these returns at once while
 * another holds it. LoadAsync is the entry point: it runs geolocation only when no search text is
 * set, then runs Search. Picking a restaurant hands its hostname to the HTTP connection, applies
 * colour settings to the app resources, records the choice on App and the shell, and navigates to
 * the menu.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace VirtualWaiter.ViewModels
{
    public class RestaurantListViewModel : ShellNavigationViewModel
    {
        private bool isHeaderVisible;

        public bool IsHeaderVisible
        {
            get => isHeaderVisible;
            set
            {
                isHeaderVisible = value;
                OnPropertyChanged("IsHeaderVisible");
            }
        }

        private bool isSearchBarVisible;

        public bool IsSearchBarVisible
        {
            get => isSearchBarVisible;
            set
            {
                isSearchBarVisible = value;
                OnPropertyChanged("IsSearchBarVisible");
            }
        }

        private bool isSearchButtonVisible;

        public bool IsSearchButtonVisible
        {
            get => isSearchButtonVisible;
            set
            {
                isSearchButtonVisible = value;
                OnPropertyChanged("IsSearchButtonVisible");
            }
        }

        public System.Windows.Input.ICommand ButtonCommand { get; protected set; }

        private string searchText;

        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        private Placemark placemark;

        public Placemark Placemark
        {
            get => placemark;
            set
            {
                placemark = value;
                OnPropertyChanged("Placemark");
            }
        }

        private bool emptyList;

        public bool EmptyList
        {
            get => emptyList;
            set
            {
                emptyList = value;
                OnPropertyChanged("EmptyList");
            }
        }

        private Color underline;

        /// <summary>
        /// Declared with new, so it hides the base class's Underline; bindings to this view model
        /// read this property, while code typed as the base class still sees the base member.
        /// </summary>
        public new Color Underline
        {
            get => underline;
            set
            {
                underline = value;
                OnPropertyChanged("Underline");
            }
        }
        /// <summary>
        /// Kept in Preferences as the int 1 or 0 rather than a bool, so it survives restarts and
        /// Search can copy the same stored int straight into its request. Setting it raises
        /// FilterChanged with null event args; the setter itself starts no search.
        /// </summary>
        public bool OnlyWithDelivery
        {
            get => Preferences.Get("OnlyWithDelivery", 0) == 1;
            set
            {
                Preferences.Set("OnlyWithDelivery", value ? 1 : 0);
                OnPropertyChanged("OnlyWithDelivery");
                FilterChanged?.Invoke(this, null);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<RestaurantModel> Items { get; set; }

        /// <summary>
        /// Cleared and refilled together with Items in Search and given the same RestaurantModel
        /// instances in the same sorted order.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<RestaurantModel> AllItems { get; set; }

        public System.Windows.Input.ICommand ItemSelectedCommand { get; protected set; }
        public System.Windows.Input.ICommand GoToSearchPageCommand { get; protected set; }
        public System.Windows.Input.ICommand RefreshCommand { get; protected set; }
        public event EventHandler<EventArgs> FilterChanged;

        public RestaurantListViewModel()
        {
            Items = new System.Collections.ObjectModel.ObservableCollection<RestaurantModel>();
            AllItems = new System.Collections.ObjectModel.ObservableCollection<RestaurantModel>();
            // ButtonCommand only swaps the header for the search bar, while RefreshCommand reruns
            // Search with the current Placemark.
            ButtonCommand = new Command(p => ShowSearchBar());
            ItemSelectedCommand = new Command(p => ExecuteItemSelectedCommand(p));
            GoToSearchPageCommand = new Command(p => ExecuteGoToSearchPageCommand(p));
            RefreshCommand = new Command(p => ExecutRefreshCommand(p));
            // The title bar starts as the search bar's Unfocused handler leaves it, with the gray
            // underline the search page restores.
            IsHeaderVisible = true;
            IsSearchButtonVisible = true;
            Underline = Color.Gray;
        }

        private void ShowSearchBar()
        {
            IsHeaderVisible = false;
            IsSearchBarVisible = true;
            IsSearchButtonVisible = false;
        }

        /// <summary>
        /// An async void handler, so the command cannot observe failures; Search catches its own
        /// exceptions and shows an alert instead.
        /// </summary>
        private async void ExecutRefreshCommand(object p)
        {
            await this.Search();
        }

        private async void ExecuteGoToSearchPageCommand(object p)
        {
            if (this.IsBusy) return;
            this.IsBusy = true;
            try
            {
                // The underline uses the accent colour while the push is in progress and turns
                // gray again once PushAsync completes, which happens after the page is shown, not
                // when it is closed.
                Underline = Color.Accent;
                var searchPage = new RestaurantSearchPage(Placemark);
                // A new page is built and subscribed on every call, starting from the current
                // Placemark; its SearchClicked event feeds OnSearchRestaurantClicked.
                searchPage.SearchClicked += OnSearchRestaurantClicked;
                await Shell.Current.Navigation.PushAsync(searchPage);
                Underline = Color.Gray;
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void OnSearchRestaurantClicked(object sender, SearchedLocationEventArgs e)
        {
            // A result without a placemark is ignored, so the current location and list stay as
            // they were; otherwise the chosen name becomes the search text and the list is
            // reloaded for the new place.
            if (e == null || e.Placemark == null)
                return;
            SearchText = e.Name;
            Placemark = e.Placemark;
            await Search();
        }

        public async Task LoadAsync()
        {
            // Clearing the App-level selection first means that returning to this list forgets the
            // previously chosen restaurant.
            App.SelectedRestaurantName = null;
            App.SelectedRestaurantHostname = null;

            // Geolocation runs only when SearchText is empty, so a location chosen earlier on the
            // search page survives later loads. GetGeolocation clears IsBusy in its finally block
            // before Search checks the flag, so the two awaited calls do not block each other.
            if (string.IsNullOrEmpty(this.SearchText))
            {
                await GetGeolocation();
            }
            await this.Search();
        }

        public async Task GetGeolocation()
        {
            if (this.IsBusy) return;
            this.IsBusy = true;
            try
            {
                PermissionStatus status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                // Only a granted permission leads to a lookup; any other status leaves Placemark
                // and SearchText unchanged.
                if (status == PermissionStatus.Granted)
                {
                    var location = await Xamarin.Essentials.Geolocation.GetLocationAsync();
                    var placemarks = await Geocoding.GetPlacemarksAsync(location);
                    // The first reverse-geocoded placemark is used; with none, Placemark and
                    // SearchText both become null, and a later Search then sends no request.
                    this.Placemark = placemarks?.FirstOrDefault();
                    // The label reads "Locality, Thoroughfare" when a street is known, for example
                    // "City, Street", and otherwise shows just the locality.
                    this.SearchText = string.IsNullOrEmpty(this.Placemark?.Thoroughfare) ? this.Placemark?.Locality : this.Placemark?.Locality + ", " + this.Placemark?.Thoroughfare;
                }
            }
            catch (Exception)
            {
                // Any failure, such as an unavailable location, is swallowed without an alert, and
                // the finally block still clears IsBusy.
                return;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public async Task Search()
        {
            if (this.IsBusy) return;
            this.IsBusy = true;

            try
            {
                // EmptyList is cleared first so the empty-state view is hidden while loading.
                this.EmptyList = false;
                // With no Placemark no request is made and Items keeps whatever it held, so
                // EmptyList then reflects the old list.
                if (this.Placemark != null)
                {
                    // Coordinates are formatted with the invariant culture, so a device locale
                    // that uses a decimal comma still sends values such as 52.23 with a point. The
                    // delivery filter is the raw 0/1 int stored by OnlyWithDelivery.
                    GetRestaurantsRequest request = new GetRestaurantsRequest()
                    {
                        Latitude = this.Placemark.Location.Latitude.ToString(CultureInfo.InvariantCulture),
                        Longitude = this.Placemark.Location.Longitude.ToString(CultureInfo.InvariantCulture),
                        City = this.Placemark.Locality,
                        Street = this.Placemark.Thoroughfare,
                        PostCode = this.Placemark.PostalCode,
                        OnlyWithDelivery = Preferences.Get("OnlyWithDelivery", 0)
                    };
                    if (string.IsNullOrEmpty(this.SearchText))
                    {
                        this.SearchText = GetResource("findRestaurant");
                    }
                    var restaurantsList = await HttpConnection.GetRestaurantsAsync(request);
                    // A null response or null Data leaves both collections untouched; only a
                    // response with data clears and rebuilds them.
                    if (restaurantsList?.Data != null)
                    {
                        this.Items.Clear();
                        this.AllItems.Clear();
                        foreach (var restaurant in restaurantsList.Data)
                        {
                            string imageUrl = missingImage;
                            if (restaurant.Photo != null)
                            {
                                // Uri.AbsolutePath returns an escaped path, so the combined URL is
                                // decoded, turning sequences such as %20 back into spaces.
                                imageUrl = HttpUtility.UrlDecode(HttpConnection.MainApiUrl + restaurant.Photo.Path.AbsolutePath);
                            }

                            double? averageRating = null;
                            if (restaurant.Ratings != null && restaurant.Ratings.RFood != null && restaurant.Ratings.RDelivery != null)
                            {
                                // The average is taken only when both ratings are present.
                                averageRating = (restaurant.Ratings.RFood.Value + restaurant.Ratings.RDelivery.Value) / 2;
                            }

                            // IsOpen and IsDeliveryActive fall back to false when the server sends
                            // null. The free-delivery label appears only for the exact string
                            // "0.00"; any other text, including "0", is shown with a PLN suffix.
                            this.Items.Add(new RestaurantModel
                            {
                                Name = restaurant.Name,
                                City = restaurant.Address.City,
                                Street = restaurant.Address.Street,
                                PostCode = restaurant.Address.Postcode,
                                BuildingNumber = restaurant.Address.BuildingNumber,
                                Hostname = restaurant.Hostname,
                                ImageSource = imageUrl,
                                Lat = restaurant.Address.Lat,
                                Lng = restaurant.Address.Lng,
                                DistanceToRestaurant = ConvertDistance(restaurant.Distance),
                                IsOpen = restaurant.IsOpen != null ? restaurant.IsOpen.Value : false,
                                OrderLowestDeliveryPrice = restaurant.OrderLowestDeliveryPrice == "0.00" ? GetResource("forFree") : restaurant.OrderLowestDeliveryPrice + " PLN",
                                OrderMinimalPrice = $"{GetResource("minimalShort")} {restaurant.OrderMinimalPrice} PLN",
                                AverageRating = averageRating,
                                IsDeliveryActive = restaurant.IsDeliveryActive == true ? true : false
                            });
                        }
                        // The list is built unsorted first and then replaced by a copy that puts
                        // open restaurants ahead of closed ones. OrderByDescending is a stable
                        // sort, so the server's order is kept within each group, and AllItems is
                        // filled only here, so it gets the same order.
                        var sortedList = Items.OrderByDescending(x => x.IsOpen).ToList();
                        this.Items.Clear();
                        foreach (var restaurant in sortedList)
                        {
                            this.Items.Add(restaurant);
                            this.AllItems.Add(restaurant);
                        }
                    }
                }
                this.EmptyList = this.Items.Count < 1;
                // The placeholder text is applied again here because the earlier assignment runs
                // only when a Placemark exists.
                if (string.IsNullOrEmpty(this.searchText))
                {
                    this.SearchText = GetResource("findRestaurant");
                }
            }
            catch (Exception)
            {
                // Any failure while requesting or mapping ends in a generic error alert, and Items
                // keeps whatever was added before the failure.
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void ExecuteItemSelectedCommand(object p)
        {
            if (this.IsBusy) return;
            this.IsBusy = true;

            try
            {
                DoNotRefresh = false;
                // A parameter that is not a RestaurantModel makes the cast throw, and a null one
                // or one without a hostname throws on purpose, so every invalid selection ends in
                // the same alert from the catch block.
                RestaurantModel restaurant = (RestaurantModel)p;
                if (restaurant == null || string.IsNullOrEmpty(restaurant.Hostname))
                    throw new Exception();
                // The hostname is handed to the shared connection before the settings download,
                // which goes through that same connection.
                HttpConnection.SetCurrentApiUrl(restaurant.Hostname);

                // The selection is recorded on the shell view model and on App only after the
                // settings load, and then navigation goes to the absolute //menu route.
                if (await DownloadApplicationSettingsAsync())
                {
                    AppShell shell = (AppShell)Shell.Current;
                    shell.ViewModel.SelectedRestaurantName = restaurant.Name;
                    App.SelectedRestaurantName = restaurant.Name;
                    App.SelectedRestaurantHostname = restaurant.Hostname;
                    App.SelectedRestaurantImage = restaurant.ImageSource;
                    shell.ViewModel.IsRestaurantSelected = true;

                    await Shell.Current.GoToAsync("//menu");
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async Task<bool> DownloadApplicationSettingsAsync()
        {
            try
            {
                // Returns false, after showing its own alert, only when the response or its Data
                // is null; exceptions are rethrown to ExecuteItemSelectedCommand, which shows its
                // alert.
                var settings = await HttpConnection.GetSettingsAsync("mobileConfiguration");
                if (settings != null && settings.Data != null)
                {
                    // A response that has Data but no mobileConfiguration entry still returns true
                    // and applies no colours.
                    var mobileSetting = settings.Data.FirstOrDefault(x => x.Key == "mobileConfiguration");
                    if (mobileSetting != null)
                    {
                        foreach (var pair in mobileSetting.Dictionary)
                        {
                            try
                            {
                                // Each entry overwrites the application resource with the same key
                                // using a colour parsed from its hex value, so these keys can
                                // restyle the app. A value that fails to parse is skipped without
                                // affecting the other entries.
                                Application.Current.Resources[pair.Key] = Color.FromHex(pair.Value);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    return true;
                }
                await Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("cannotLoadData"), GetResource("ok"));
                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// NumberStyles.Any with the invariant culture also accepts thousands separators and signs,
        /// so "1,534.5" parses to 1534.5 and becomes "1.53 km". The km figure itself is formatted
        /// with the current culture.
        /// </summary>
        public static string ConvertDistance(string distance)
        {
            // A distance that fails to parse leaves meters at 0, so it shows as "0 m". From
            // 1000 m up it is shown in km rounded to two places, e.g. "1534" gives "1.53 km";
            // below that the raw metre value is kept, e.g. "850" gives "850 m".
            double.TryParse(distance, NumberStyles.Any, CultureInfo.InvariantCulture, out double meters);
            if (meters >= 1000)
                return $"{Math.Round((meters / 1000), 2)} km";
            else
                return $"{meters} m";
        }
    }
}
