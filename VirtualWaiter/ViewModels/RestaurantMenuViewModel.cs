/*
 * Loads a restaurant's food categories, then the dishes of one category at a time, and turns each
 * dish from the service response into a display model grouped by category name. LoadAsync fetches
 * the categories, sets the index to 0 and loads the first category. The change-index command moves
 * the index and reloads. Both paths go through LoadDishesFromCategory, which rebuilds DishGroups
 * via CheckAndAddItemToDishes. IsBusy is shared by all of them: a command that finds it set
 * returns at once, so taps during a load are dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class RestaurantMenuViewModel : ShellNavigationViewModel
    {
        #region Properties
        bool isListEmpty;

        /// <summary>
        /// Set to 1 when a category yields exactly one dish group and to 40 otherwise. Like the
        /// index and empty-list setters, its setter also recomputes the previous/next flags.
        /// </summary>
        public double HeaderHeight
        {
            get { return headerHeight; }
            set
            {
                headerHeight = value;
                OnPropertyChanged(nameof(HeaderHeight));
                SetButtonsEnable();
            }
        }

        public bool IsListEmpty
        {
            get => isListEmpty;
            set
            {
                isListEmpty = value;
                OnPropertyChanged(nameof(IsListEmpty));
                SetButtonsEnable();
            }
        }

        int currentCategoryIndex;


        /// <summary>
        /// Index into FoodCategories. The setter stores any value without a range check, so callers
        /// check bounds first, as both the command and LoadAsync do.
        /// </summary>
        public int CurrentCategoryIndex
        {
            get => currentCategoryIndex;
            set
            {
                currentCategoryIndex = value;
                OnPropertyChanged(nameof(CurrentCategoryIndex));
                SetButtonsEnable();
            }
        }

        double headerHeight = 1;
        #endregion

        #region Properties
        /// <summary>
        /// Both collections are cleared and refilled in place by the loading methods, so bound
        /// views follow the changes through collection notifications.
        /// </summary>
        public ObservableCollection<FoodCategory> FoodCategories { get; set; } = new ObservableCollection<FoodCategory>();
        public ObservableCollection<DishesGroup> DishGroups { get; set; } = new ObservableCollection<DishesGroup>();

        bool isPreviousEnabled;
        bool isNextEnabled;
        string restaurantName;

        public bool IsPreviousEnabled
        {
            get => isPreviousEnabled;
            set
            {
                isPreviousEnabled = value;
                OnPropertyChanged(nameof(IsPreviousEnabled));
            }
        }

        public bool IsNextEnabled
        {
            get => isNextEnabled;
            set
            {
                isNextEnabled = value;
                OnPropertyChanged(nameof(IsNextEnabled));
            }
        }

        public string RestaurantName
        {
            get => restaurantName;
            set
            {
                restaurantName = value;
                OnPropertyChanged(nameof(RestaurantName));
            }
        }
        #endregion

        #region Commands
        public ICommand GoToDetailCommand { get; protected set; }
        public ICommand ChangeCurrentCategoryIndexCommand { get; protected set; }
        public ICommand RefreshCommand { get; protected set; }
        #endregion

        public RestaurantMenuViewModel()
        {
            GoToDetailCommand = new Command(p => ExecuteGoToDetailCommand(p));
            ChangeCurrentCategoryIndexCommand = new Command(p => ExecuteChangeCurrentCategoryIndexCommand(p));
            RefreshCommand = new Command(p => ExecuteRefreshCommand(p));
        }

        /// <summary>
        /// Previous is on for any index above 0, and next for any index below the last. With 4
        /// categories, index 0 gives previous off and next on, and index 3 gives the reverse. With
        /// no categories, Count - 1 is -1, so at index 0 both are off.
        /// </summary>
        void SetButtonsEnable()
        {
            IsPreviousEnabled = CurrentCategoryIndex > 0;
            IsNextEnabled = CurrentCategoryIndex < FoodCategories.Count - 1;
        }

        /// <summary>
        /// The parameter is a step parsed from its string form, such as 1 or -1. A step that would
        /// leave the list is ignored, but the current category is still reloaded: at index 2 of 3
        /// categories, step 1 gives 3, the index stays 2 and category 2 is fetched again. A null or
        /// non-numeric parameter only reloads the current category.
        /// </summary>
        async void ExecuteChangeCurrentCategoryIndexCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (p != null)
                {
                    if (int.TryParse(p.ToString(), out var step))
                    {
                        var newIndex = CurrentCategoryIndex + step;
                        if (newIndex >= 0 && newIndex < FoodCategories.Count)
                        {
                            CurrentCategoryIndex = newIndex;
                        }
                    }
                }

                if (CurrentCategoryIndex >= 0 && CurrentCategoryIndex < FoodCategories.Count)
                {
                    await LoadDishesFromCategory(FoodCategories[CurrentCategoryIndex]);
                }
            }
            catch (System.Exception)
            {
                // Any failure in the step or the load ends in this alert, and the finally block
                // still clears IsBusy.
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), "Nieoczekiwany błąd.", GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void ExecuteRefreshCommand(object p)
        {
            // Dropped while a category's dishes are loading, as a second category tap is.
            if (IsBusy)
                return;

            // LoadAsync sets and clears IsBusy itself, so this method only checks it.
            await this.LoadAsync();
        }

        /// <summary>
        /// Fetches the category's dishes, filtered by the stored OnlyWithDelivery preference (0
        /// when unset), and rebuilds DishGroups. The clear runs after the await, so the previous
        /// dishes stay visible until the response arrives. A single resulting group gets header
        /// height 1; zero groups or several get 40.
        /// </summary>
        async Task LoadDishesFromCategory(FoodCategory currentCategory)
        {
            var response = await HttpConnection.GetDishesAsync(currentCategory.Id.Value, Preferences.Get("OnlyWithDelivery", 0));
            DishGroups.Clear();
            foreach (Dish item in response.Data)
            {
                CheckAndAddItemToDishes(item, currentCategory);
            }

            if (DishGroups != null && DishGroups.Count == 1)
            {
                HeaderHeight = 1;
            }
            else
            {
                HeaderHeight = 40;
            }
        }

        /// <summary>
        /// Keeps a dish only when its category is the selected one or one of the ids in the
        /// selected category's DescendantsNode. The dish is added to the group named after its own
        /// category, and that group is created on first use. The group for the selected category
        /// itself goes to the front, while subcategory groups are appended in the order their first
        /// dish arrives.
        /// </summary>
        void CheckAndAddItemToDishes(Dish item, FoodCategory currentCategory)
        {
            bool containsInSubcategory = currentCategory.DescendantsNode.Any(x => x == item.Category.Id);

            if (containsInSubcategory || currentCategory.Id == item.Category.Id)
            {
                // missingImage stays as the image when the dish has no photos.
                var imageUri = missingImage;

                if (item.Photos.Count > 0)
                {
                    // Only the first photo is used: its path part is appended to the current API
                    // URL and the whole string is URL-decoded, so an escaped segment such as
                    // a%20b.jpg ends up as "a b.jpg".
                    imageUri = item.Photos[0].Path.AbsolutePath;
                    imageUri = System.Web.HttpUtility.UrlDecode(HttpConnection.CurrentApiUrl + imageUri);
                }

                string categoryName = item.Category.Name;

                // Headers stay unique, because a group is created only when none with that name
                // exists, so SingleOrDefault finds at most one.
                var dishesGroupFromCategory = DishGroups.SingleOrDefault(x => x.Header == categoryName);

                if (dishesGroupFromCategory == null)
                {
                    dishesGroupFromCategory = new DishesGroup() { Header = categoryName, IsSubcategory = containsInSubcategory };

                    if (containsInSubcategory)
                    {
                        DishGroups.Add(dishesGroupFromCategory);
                    }
                    else
                    {
                        DishGroups.Insert(0, dishesGroupFromCategory);
                    }
                }

                var stringBuilder = new StringBuilder();

                // Tag values are joined with a comma and a space, so tags vegan and spicy give
                // "vegan, spicy". With no dictionary the label stays empty.
                if (item.Tags.Value.Dictionary != null)
                {
                    bool commaSeparator = false;
                    foreach (var tag in item.Tags.Value.Dictionary)
                    {
                        if (commaSeparator)
                            stringBuilder.Append(", ");

                        stringBuilder.Append(tag.Value);
                        commaSeparator = true;
                    }
                }

                var dishConfigurations = new List<ConfigurationOfDishModel>();
                var additionGroups = new List<AdditionGroupModel>();

                // Each addition group becomes either a configuration with positions or a selection
                // list, depending on its Type. A group of any other type, or one with null
                // additions, adds nothing.
                foreach (AdditionsGroup additionsGroup in item.AdditionsGroupsList)
                {
                    bool activeCheckbox = false;
                    List<PositionModel> positions = new List<PositionModel>();
                    List<AdditionModel> additions = new List<AdditionModel>();

                    // The first addition of every group starts checked, and activeCheckbox drops
                    // to false after each addition, so in a configuration group only the first
                    // position is preselected.
                    activeCheckbox = true;

                    if (additionsGroup.AdditionGroup?.Additions != null)
                    {
                        foreach (Addition addition in additionsGroup.AdditionGroup.Additions)
                        {
                            if (additionsGroup.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                            {
                                // The label shows the price only when it is above 0: name Cheese
                                // at price 5 gives "Cheese + 5 PLN". A zero or missing price gives
                                // the name alone, or empty text when the name is null.
                                positions.Add(new PositionModel
                                {
                                    Id = addition.Id.Value,
                                    Name = addition.Name,
                                    NameAndPrice = addition.Price > 0 ? string.Format("{0} + {1} PLN", addition.Name, addition.Price) : addition.Name ?? "",
                                    Price = addition.Price.Value,
                                    IsChecked = activeCheckbox
                                });
                            }
                            else if (additionsGroup.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                            {
                                additions.Add(new AdditionModel
                                {
                                    Id = addition.Id,
                                    NameAndPrice = addition.Price > 0 ? string.Format("{0} + {1} PLN", addition.Name, addition.Price) : addition.Name ?? "",
                                    Name = addition.Name,
                                    Price = addition.Price
                                });
                            }

                            activeCheckbox = false;
                        }

                        if (additionsGroup.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                        {
                            dishConfigurations.Add(new ConfigurationOfDishModel
                            {
                                NameOfConfiguration = additionsGroup.AdditionGroup.Name,
                                ListOfPositions = positions
                            });
                        }
                        else if (additionsGroup.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                        {
                            additionGroups.Add(new AdditionGroupModel
                            {
                                Name = additionsGroup.AdditionGroup.Name,
                                Id = additionsGroup.AdditionGroupId.Value,
                                Items = additions
                            });
                        }
                    }
                }

                // PromotionPrice becomes the shown price and Price becomes the old one. The
                // promotion counts as active only when Price is higher: 30 and 25 gives active,
                // while equal prices do not.
                dishesGroupFromCategory.Add(new DishModel
                {
                    Id = item.Id.Value,
                    Name = item.Name,
                    Description = item.Description,
                    WaitTime = item.TimeWait.ToString(),
                    ImageSource = imageUri,
                    TagsLabel = stringBuilder.ToString(),
                    Price = item.PromotionPrice,
                    OldPrice = item.Price,
                    ActivePromotion = item.Price > item.PromotionPrice,
                    Delivery = item.Delivery,
                    AdditionsGroup = additionGroups,
                    DishConfigurations = dishConfigurations
                });
            }
        }

        /// <summary>
        /// Count is reset to 1 on the model before the detail page is built. IsBusy stops a double
        /// tap from pushing two pages, and a parameter that is not a DishModel does nothing.
        /// </summary>
        async void ExecuteGoToDetailCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (p is DishModel model)
                {
                    model.Count = 1;
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(model));
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike the commands, this method sets IsBusy without checking it first. Both collections
        /// are emptied before the request, so a failed load leaves an empty menu. The finally block
        /// then derives IsListEmpty from DishGroups, which also covers the early return after a
        /// null response.
        /// </summary>
        public async Task LoadAsync()
        {
            IsBusy = true;
            IsListEmpty = false;
            try
            {
                RestaurantName = App.SelectedRestaurantName;
                DishGroups.Clear();
                FoodCategories.Clear();
                var response = await HttpConnection.GetFoodCategoriesAsync(Preferences.Get("OnlyWithDelivery", 0));
                if (response == null || response.Data == null)
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("connectionError"), GetResource("ok"));
                    return;
                }

                foreach (FoodCategory category in response.Data)
                {
                    FoodCategories.Add(category);
                }

                // Set after the categories are added, so the setter computes the button flags
                // against the final count.
                CurrentCategoryIndex = 0;

                if (CurrentCategoryIndex >= 0 && CurrentCategoryIndex < FoodCategories.Count)
                {
                    await LoadDishesFromCategory(FoodCategories[CurrentCategoryIndex]);
                }
            }
            catch (System.Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("cannotLoadData"), GetResource("ok"));
            }
            finally
            {
                IsListEmpty = DishGroups.Count == 0;
                IsBusy = false;
            }
        }
    }

    /// <summary>
    /// A dish list that is itself one group, carrying its header text and whether it holds a
    /// subcategory; Dishes returns the same instance so bindings can reach the items by property
    /// name.
    /// </summary>
    public class DishesGroup : ObservableCollection<DishModel>
    {
        public string Header { get; set; }
        public bool IsSubcategory { get; set; }
        public ObservableCollection<DishModel> Dishes { get { return this; } }
    }
}
