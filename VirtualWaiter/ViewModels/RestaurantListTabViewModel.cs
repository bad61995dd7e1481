/*
 * Finds restaurants around a place and opens the one the user selects. LoadAsync forgets any
 * selected restaurant and fills Placemark and SearchText from the device location when there is no
 * search text yet. It then calls Search, which asks HttpConnection for restaurants near Placemark
 * and rebuilds Items and AllItems with open restaurants first. A place can also come back from the
 * pushed search page through its SearchClicked event. Selecting a restaurant hands its hostname to
 * HttpConnection, applies colour resources from the server, records the choice on App and on the
 * tabbed page's view model, and pushes the menu page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using VirtualWaiter.Views.TabbedVersion;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class RestaurantListTabViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// After each successful search, Items and AllItems hold the same RestaurantModel instances
        /// in the same order.
        /// </summary>
        public ObservableCollection<RestaurantModel> Items { get; set; }

        public ObservableCollection<RestaurantModel> AllItems { get; set; }

        bool isHeaderVisible;
        public bool IsHeaderVisible { get => isHeaderVisible; set { isHeaderVisible = value; OnPropertyChanged("IsHeaderVisible"); } }

        bool isSearchBarVisible;
        public bool IsSearchBarVisible { get => isSearchBarVisible; set { isSearchBarVisible = value; OnPropertyChanged("IsSearchBarVisible"); } }

        bool isSearchButtonVisible;
        public bool IsSearchButtonVisible { get => isSearchButtonVisible; set { isSearchButtonVisible = value; OnPropertyChanged("IsSearchButtonVisible"); } }

        public ICommand ItemSelectedCommand { get; protected set; }

        public ICommand ButtonCommand { get; protected set; }

        public string SearchText { get => searchText; set { searchText = value; OnPropertyChanged("SearchText"); } }

        public Placemark Placemark { get => placemark; set { placemark = value; OnPropertyChanged("Placemark"); } }

        public ICommand GoToSearchPageCommand { get; protected set; }

        public ICommand RefreshCommand { get; protected set; }

        bool emptyList;
        public bool EmptyList { get => emptyList; set { emptyList = value; OnPropertyChanged("EmptyList"); } }

        Color underline;

        public Color Underline { get => underline; set { underline = value; OnPropertyChanged("Underline"); } }

        /// <summary>
        /// Raised with null arguments every time OnlyWithDelivery is set, including when the value
        /// does not change.
        /// </summary>
        public event EventHandler<EventArgs> FilterChanged;

        public RestaurantListTabViewModel()
        {
            Items = new ObservableCollection<RestaurantModel>();
            AllItems = new ObservableCollection<RestaurantModel>();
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

        public bool OnlyWithDelivery
        {
            get => Xamarin.Essentials.Preferences.Get("OnlyWithDelivery", 0) == 1;
            // The value is stored as an int under the same preference key that the dish list and
            // the filter view model read, so all three see one setting. The default 0 reads as
            // false.
            set { Xamarin.Essentials.Preferences.Set("OnlyWithDelivery", value ? 1 : 0); OnPropertyChanged("OnlyWithDelivery"); FilterChanged?.Invoke(this, null); }
        }

        async void ExecutRefreshCommand(object p)
        {
            await Search();
        }

        private async void ExecuteGoToSearchPageCommand(object p)
        {
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                // Underline turns to the accent colour while the search page is pushed. It goes
                // back to gray as soon as PushAsync completes, which does not wait for the page to
                // be closed.
                Underline = Color.Accent;
                var page = new RestaurantSearchTabPage(placemark);
                // A new page is created on every call, and OnSearchRestaurantClicked is subscribed
                // to it, so a chosen place comes back through that handler.
                page.SearchClicked += OnSearchRestaurantClicked;
                await Application.Current.MainPage.Navigation.PushAsync(page);

                Underline = Color.Gray;
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void OnSearchRestaurantClicked(object sender, SearchedLocationEventArgs e)
        {
            // A result without a placemark is ignored, so the current place and list stay as they
            // are.
            if (e == null || e.Placemark == null)
                return;

            SearchText = e.Name;

            Placemark = e.Placemark;

            await Search();
        }

        /// <summary>
        /// Switches the title bar into search mode: the header and search button are hidden and the
        /// search bar is shown.
        /// </summary>
        void ShowSearchBar()
        {
            IsHeaderVisible = false;
            IsSearchBarVisible = true;
            IsSearchButtonVisible = false;
        }

        public async Task LoadAsync()
        {
            // The previous selection is cleared so that nothing chosen earlier stays recorded on
            // App while the list is reloaded.
            App.SelectedRestaurantName = null;
            App.SelectedRestaurantHostname = null;

            // The device location is used only while there is no search text, so a place the user
            // picked survives later loads.
            if (string.IsNullOrEmpty(SearchText))
                await GetGeolocation();

            await Search();
        }

        public async Task GetGeolocation()
        {
            // GetGeolocation clears IsBusy in finally before LoadAsync calls Search, so Search's
            // own IsBusy check still lets it run.
            if (IsBusy) return;

            IsBusy = true;
            try
            {
                // If permission is not granted, Placemark and SearchText are left unchanged. Any
                // exception, for example when no location can be found, is swallowed and the
                // search goes ahead.
                var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                if (status == PermissionStatus.Granted)
                {
                    IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(await Geolocation.GetLocationAsync());
                    Placemark = placemarks?.FirstOrDefault();
                    // A locality of "Springfield" with thoroughfare "Main Street" gives
                    // "Springfield, Main Street". With no thoroughfare, the locality is used
                    // alone.
                    SearchText = string.IsNullOrEmpty(Placemark?.Thoroughfare) ? Placemark?.Locality : Placemark?.Locality + ", " + Placemark?.Thoroughfare;
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }



        public async Task Search()
        {
            if (IsBusy) return;

            IsBusy = true;
            EmptyList = false;

            try
            {
                // Without a Placemark no request is sent. Items keeps its previous contents, and
                // EmptyList reflects them.
                if (Placemark != null)
                {
                    // Coordinates are formatted with the invariant culture, so the decimal
                    // separator is always a dot whatever the device language.
                    var request = new GetRestaurantsRequest
                    {
                        Latitude = Placemark.Location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        Longitude = Placemark.Location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        City = Placemark.Locality,
                        Street = Placemark.Thoroughfare,
                        PostCode = Placemark.PostalCode,
                        OnlyWithDelivery = Preferences.Get("OnlyWithDelivery", 0),
                    };


                    if (string.IsNullOrEmpty(SearchText))
                        SearchText = GetResource("findRestaurant");

                    var data = await HttpConnection.GetRestaurantsAsync(request);



                    // The lists are cleared only when the response carries data, so a null
                    // response leaves the earlier results in place.
                    if (data?.Data != null)
                    {
                        Items.Clear();
                        AllItems.Clear();

                        foreach (var item in data.Data)
                        {
                            string imageUrl = missingImage;

                            // Restaurant photos are built on HttpConnection.MainApiUrl, while dish
                            // photos use CurrentApiUrl.
                            if (item.Photo != null)
                                imageUrl = HttpUtility.UrlDecode(HttpConnection.MainApiUrl + item.Photo.Path.AbsolutePath);

                            double? avg = null;

                            // The average is taken only when both ratings exist, e.g. food 4 and
                            // delivery 5 give 4.5.
                            if (item.Ratings != null)
                            {
                                if (item.Ratings.RFood != null && item.Ratings.RDelivery != null)
                                    avg = (item.Ratings.RFood.Value + item.Ratings.RDelivery.Value) / 2;
                            }

                            // Only the exact string "0.00" is shown as the free-delivery text; any
                            // other value gets " PLN" appended. A null IsOpen counts as closed.
                            Items.Add(new RestaurantModel
                            {
                                Name = item.Name,
                                City = item.Address.City,
                                Street = item.Address.Street,
                                PostCode = item.Address.Postcode,
                                BuildingNumber = item.Address.BuildingNumber,
                                Hostname = item.Hostname,
                                ImageSource = imageUrl,
                                Lat = item.Address.Lat,
                                Lng = item.Address.Lng,
                                DistanceToRestaurant = ConvertDistance(item.Distance),
                                AverageRating = avg,
                                IsOpen = item.IsOpen ?? false,
                                OrderLowestDeliveryPrice = item.OrderLowestDeliveryPrice == "0.00" ? GetResource("forFree") : item.OrderLowestDeliveryPrice + " PLN",
                                OrderMinimalPrice = GetResource("minimalShort") + " " + item.OrderMinimalPrice + " PLN",
                                IsDeliveryActive = item.IsDeliveryActive == true,
                            });
                        }

                        // Descending order on a bool puts open restaurants first.
                        // OrderByDescending is stable, so server order is kept within each group:
                        // closed A, open B, closed C and open D become B, D, A, C.
                        var sortedList = Items.OrderByDescending(x => x.IsOpen).ToList();
                        Items.Clear();

                        foreach (var item in sortedList)
                        { Items.Add(item); AllItems.Add(item); }
                    }
                }

                // EmptyList is true when the current Items are empty, whether this request filled
                // them or not.
                EmptyList = Items.Count < 1;

                if (string.IsNullOrEmpty(searchText))
                    SearchText = GetResource("findRestaurant");
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void ExecuteItemSelectedCommand(object p)
        {
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                // The shared static flag is cleared before the selection is validated.
                ShellNavigationViewModel.DoNotRefresh = false;

                // A parameter of another type makes the cast throw, and a null model or empty
                // hostname throws on purpose. Each of these ends in the alert in the catch block.
                var restaurantModel = (RestaurantModel)p;

                if (restaurantModel == null || string.IsNullOrEmpty(restaurantModel.Hostname))
                    throw new Exception();

                // The hostname is handed to HttpConnection before the settings are downloaded. The
                // dish card later builds its image URLs from HttpConnection.CurrentApiUrl.
                HttpConnection.SetCurrentApiUrl(restaurantModel.Hostname);

                var result = await DownloadApplicationSettingsAsync();

                // The selection is recorded and the menu opened only when the settings download
                // returned data.
                if (result)
                {
                    // This expects MainPage to be a NavigationPage whose current page is an
                    // AppTabbedPage. Any other page makes the cast or the GetViewModel call throw,
                    // which leads to the alert.
                    var tab = ((TabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage) as AppTabbedPage;

                    tab.GetViewModel().SelectedRestaurantName = restaurantModel.Name;

                    App.SelectedRestaurantName = restaurantModel.Name;

                    App.SelectedRestaurantHostname = restaurantModel.Hostname;

                    App.SelectedRestaurantImage = restaurantModel.ImageSource;

                    tab.GetViewModel().IsRestaurantSelected = true;

                    // The push is not awaited, so IsBusy is cleared as soon as navigation starts.
                    _ = Application.Current.MainPage.Navigation.PushAsync(new RestaurantCardMenuTabPage());
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        string searchText;
        Placemark placemark;

        /// <summary>
        /// Fetches the settings and writes each entry of the "mobileConfiguration" item into the
        /// application resources as a Color. It returns false after showing an alert when the
        /// response has no data.
        /// </summary>
        async Task<bool> DownloadApplicationSettingsAsync()
        {
            var data = await HttpConnection.GetSettingsAsync("mobileConfiguration");

            if (data != null && data.Data != null)
            {
                var mobileConfiguration = data.Data.FirstOrDefault(x => x.Key == "mobileConfiguration");

                if (mobileConfiguration != null)
                {
                    foreach (var keyValuePair in mobileConfiguration.Dictionary)
                    {
                        try
                        {
                            // An existing resource with the same key is replaced. A pair whose
                            // conversion or assignment throws is skipped without stopping the
                            // remaining pairs.
                            Application.Current.Resources[keyValuePair.Key] = Color.FromHex(keyValuePair.Value);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                // True is returned whenever the response has data, even if it contains no
                // "mobileConfiguration" entry.
                return true;
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("cannotLoadData"), GetResource("ok"));
                return false;
            }
        }

        /// <summary>
        /// Turns a distance string in metres into a label: "850" gives "850 m" and "2500" gives
        /// "2.5 km", rounded to two decimals. Unparsable or null input leaves the value at 0, which
        /// gives "0 m". The label is formatted with the current culture.
        /// </summary>
        public static string ConvertDistance(string distance)
        {
            double.TryParse(distance, NumberStyles.Any, CultureInfo.InvariantCulture, out var value);

            return value < 1000 ? $"{value} m" : $"{Math.Round(value / 1000, 2)} km";
        }
    }
}
