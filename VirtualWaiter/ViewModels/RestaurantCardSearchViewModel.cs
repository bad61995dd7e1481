/*
 * Loads the selected restaurant's dishes from HttpConnection, turns each server Dish into a
 * DishModel for display, and opens a detail page for a tapped dish. LoadAsync clears both dish
 * collections, copies App.SelectedRestaurantName, fetches dishes filtered by the OnlyWithDelivery
 * preference, and hands each one to CheckAndAddItemToDishes. That method builds the image URL, tag
 * label, configurations and addition groups for the dish. Each dish is added to DishesList and to
 * DishesAllList as two separate DishModel objects that share the same configuration and
 * addition-group lists. IsListEmpty is recomputed after every load, including a failed one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class RestaurantCardSearchViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// Gets the same dishes as DishesList; the search filters DishesList from it.
        /// </summary>
        public ObservableCollection<DishModel> DishesAllList { get; set; } = new ObservableCollection<DishModel>();

        /// <summary>
        /// Filled in step with DishesAllList, one entry per server dish, and cleared together with
        /// it at the start of each LoadAsync.
        /// </summary>
        public ObservableCollection<DishModel> DishesList { get; set; } = new ObservableCollection<DishModel>();

        private double headerHeight = 1;
        public double HeaderHeight { get => headerHeight; set { headerHeight = value; OnPropertyChanged("HeaderHeight"); } }

        private bool isListEmpty;
        public bool IsListEmpty { get => isListEmpty; set { isListEmpty = value; OnPropertyChanged("IsListEmpty"); } }

        private string restaurantName;
        public string RestaurantName { get => restaurantName; set { restaurantName = value; OnPropertyChanged("RestaurantName"); } }

        public ICommand GoToDetailCommand { get; protected set; }

        public RestaurantCardSearchViewModel()
        {
            // Only the detail command is created here; loading starts when a caller invokes
            // LoadAsync.
            GoToDetailCommand = new Command(p => ExecuteGoToDetailCommand(p));
        }

        async void ExecuteRefreshCommand(object p)
        {
            await LoadAsync();
        }

        async Task LoadDishesFromCategory()
        {
            // The preference holds 1 or 0, as the filter view models write it, and is passed on
            // unchanged; it defaults to 0 when it was never set.
            var data = await HttpConnection.GetDishesAsync(Preferences.Get("OnlyWithDelivery", 0));
            foreach (var item in data.Data)
            {
                CheckAndAddItemToDishes(item);
            }
        }


        /// <summary>
        /// Maps one server Dish onto two DishModel objects: one is appended to DishesList and the
        /// other to DishesAllList.
        /// </summary>
        void CheckAndAddItemToDishes(Dish item)
        {
            string imageUrl = missingImage;

            // Only the first photo is used: its absolute path is appended to
            // HttpConnection.CurrentApiUrl and the result is URL-decoded. A dish with no photos
            // keeps missingImage.
            if (item.Photos.Count > 0)
                imageUrl = HttpUtility.UrlDecode(HttpConnection.CurrentApiUrl + item.Photos[0].Path.AbsolutePath);

            var tagsBuilder = new StringBuilder();

            // Tag values are joined with ", " in dictionary order. For example, the values Vegan
            // and Spicy give "Vegan, Spicy". With no tags the label is an empty string.
            if (item.Tags != null && item.Tags.Value.Dictionary != null)
            {
                bool needComma = false;
                foreach (var tag in item.Tags.Value.Dictionary)
                {
                    if (needComma)
                        tagsBuilder.Append(", ");
                    tagsBuilder.Append(tag.Value);
                    needComma = true;
                }
            }

            List<ConfigurationOfDishModel> dishConfigurations = new List<ConfigurationOfDishModel>();
            List<AdditionGroupModel> additionGroups = new List<AdditionGroupModel>();
            bool addDot = true;

            // Each group produces at most one model: Configuration groups become
            // ConfigurationOfDishModel and Selection groups become AdditionGroupModel. Groups of
            // any other type, or with no AdditionGroup or Additions, add nothing.
            foreach (var additionsGroup in item.AdditionsGroupsList) //przedmenu, menu
            {
                List<PositionModel> singleConfiguration = new List<PositionModel>();
                List<AdditionModel> multiConfiguration = new List<AdditionModel>();
                // addDot is reset for each group and cleared after every addition. As a result,
                // only the first PositionModel of a Configuration group starts checked; for Small,
                // Medium, Large, only Small is preselected.
                addDot = true;
                if (additionsGroup.AdditionGroup != null && additionsGroup.AdditionGroup.Additions != null)
                {
                    foreach (var addition in additionsGroup.AdditionGroup.Additions) //checkbox, radio
                    {
                        if (additionsGroup.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                        {
                            // NameAndPrice appends the price only when it is above zero, so
                            // "Cheese" at 3 shows "Cheese + 3 PLN". At 0 it shows just the name,
                            // or "" when the name is null.
                            singleConfiguration.Add(new PositionModel
                            {
                                Id = (long)addition.Id,
                                Name = addition.Name,
                                Price = (decimal)addition.Price,
                                NameAndPrice = addition.Price > 0 ? $"{addition.Name} + {addition.Price} PLN" : addition.Name ?? "",
                                IsChecked = addDot
                            });
                        }
                        else if (additionsGroup.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                        {
                            multiConfiguration.Add(new AdditionModel
                            {
                                Id = addition.Id,
                                Name = addition.Name,
                                Price = addition.Price,
                                NameAndPrice = addition.Price > 0 ? $"{addition.Name} + {addition.Price} PLN" : addition.Name ?? "",
                            });
                        }
                        addDot = false;
                    }
                    if (additionsGroup.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                        dishConfigurations.Add(new ConfigurationOfDishModel
                        {
                            NameOfConfiguration = additionsGroup.AdditionGroup.Name,
                            ListOfPositions = singleConfiguration
                        });
                    else if (additionsGroup.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                        additionGroups.Add(new AdditionGroupModel()
                        {
                            Name = additionsGroup.AdditionGroup.Name,
                            Id = (long)additionsGroup.AdditionGroupId,
                            Items = multiConfiguration
                        });
                }

            }

            // Price takes the promotion price and OldPrice the regular price. ActivePromotion is
            // true only when the regular price is higher: 30 and 25 give true, and 25 and 25 give
            // false.
            DishesList.Add(new DishModel
            {
                Id = (long)item.Id,
                Name = item.Name,
                Description = item.Description,
                WaitTime = item.TimeWait.ToString(),
                ImageSource = imageUrl,
                TagsLabel = tagsBuilder.ToString(),
                Price = item.PromotionPrice,
                OldPrice = item.Price,
                ActivePromotion = item.Price > item.PromotionPrice,
                Delivery = item.Delivery,
                AdditionsGroup = additionGroups,
                DishConfigurations = dishConfigurations
            });

            // This is a second object with the same values. The additionGroups and
            // dishConfigurations lists are the same instances, so a change made to them through
            // one model shows in the other.
            DishesAllList.Add(new DishModel
            {
                Id = (long)item.Id,
                Name = item.Name,
                Description = item.Description,
                WaitTime = item.TimeWait.ToString(),
                ImageSource = imageUrl,
                TagsLabel = tagsBuilder.ToString(),
                Price = item.PromotionPrice,
                OldPrice = item.Price,
                ActivePromotion = item.Price > item.PromotionPrice,
                Delivery = item.Delivery,
                AdditionsGroup = additionGroups,
                DishConfigurations = dishConfigurations
            });
        }


        /// <summary>
        /// The IsBusy guard keeps a second tap from pushing another page while one is opening.
        /// Count is reset to 1 on the tapped model each time, and any parameter that is not a
        /// DishModel does nothing. An exception is rethrown only after finally has cleared IsBusy.
        /// </summary>
        async void ExecuteGoToDetailCommand(object p)
        {
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                if (p is DishModel model)
                {
                    model.Count = 1;
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(model));
                }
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

        /// <summary>
        /// Both lists are cleared before the request. If the request fails, they stay empty, an
        /// error alert is shown, and finally sets IsListEmpty to true.
        /// </summary>
        public async Task LoadAsync()
        {
            IsBusy = true;
            IsListEmpty = false;

            DishesList.Clear();
            DishesAllList.Clear();

            try
            {
                RestaurantName = App.SelectedRestaurantName;

                await LoadDishesFromCategory();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("cannotLoadData"), GetResource("ok"));
            }
            finally
            {
                IsListEmpty = DishesAllList.Count == 0;
                IsBusy = false;
            }
        }
    }
}
