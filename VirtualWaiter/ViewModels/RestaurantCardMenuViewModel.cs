/*
 * Loads a restaurant's food categories and dishes through HttpConnection and reshapes them into
 * bindable groups for a menu screen with tabs and navigation buttons. LoadAsync clears all state,
 * fetches the categories, resets the index to 0 and then calls LoadAllDishes. LoadAllDishes builds
 * DishGroupsForCategories with one group per category at the same index as in FoodCategories. The
 * card command switches categories by picking one of those prebuilt groups without a network call.
 * The other category command fetches one category's dishes into DishGroups, split by subcategory
 * name, and copies the first group into DishesList. Most commands return early while the shared
 * IsBusy flag is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class RestaurantCardMenuViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// Starts at 1. Loads set it to 1 when DishGroups holds exactly one group and to 40
        /// otherwise, so the header only takes up space when there are several groups to separate.
        /// </summary>
        private double headerHeight = 1;
        public double HeaderHeight
        {
            get { return headerHeight; }
            set
            {
                headerHeight = value;
                OnPropertyChanged("HeaderHeight");
                // Every setter that can change the category index or count also recomputes the
                // previous and next flags, so they never lag behind the index.
                SetButtonsEnable();
            }
        }

        /// <summary>
        /// LoadAsync sets this to false at the start of every load.
        /// </summary>
        private bool isListEmpty;
        public bool IsListEmpty
        {
            get => isListEmpty;
            set
            {
                isListEmpty = value;
                OnPropertyChanged("IsListEmpty");
                SetButtonsEnable();
            }
        }

        private bool isVisibleOldList;
        public bool IsVisibleOldList
        {
            get => isVisibleOldList;
            set
            {
                isVisibleOldList = value;
                OnPropertyChanged("IsVisibleOldList");
            }
        }
        /// <summary>
        /// Categories are kept in the order the server returns them. CurrentCategoryIndex and
        /// DishGroupsForCategories both index into this list, so its order must not change
        /// independently of theirs.
        /// </summary>
        public ObservableCollection<FoodCategory> FoodCategories
        {
            get; set;
        } = new ObservableCollection<FoodCategory>();
        public FoodCategory FoodCategorie
        {
            get; set;
        } = new FoodCategory();

        /// <summary>
        /// The setter does not check range. Both category commands check the bounds before
        /// assigning, and LoadAsync resets the index to 0 after refilling FoodCategories.
        /// </summary>
        private int currentCategoryIndex;
        public int CurrentCategoryIndex
        {
            get => currentCategoryIndex;
            set
            {
                currentCategoryIndex = value;
                OnPropertyChanged("CurrentCategoryIndex");
                SetButtonsEnable();
            }
        }

        private int currentCategoryIndexCard;
        public int CurrentCategoryIndexCard
        {
            get => currentCategoryIndexCard;
            set
            {
                currentCategoryIndexCard = value;
                OnPropertyChanged("CurrentCategoryIndexCard");
            }
        }

        /// <summary>
        /// Filled by LoadDishesFromCategory with one group per dish category name. The selected
        /// category's own group is inserted at the front and subcategory groups are appended after
        /// it.
        /// </summary>
        public ObservableCollection<DishesGroup> DishGroups
        {
            get; set;
        } = new ObservableCollection<DishesGroup>();

        /// <summary>
        /// Replaced by a new collection in LoadAllDishes. Entry i holds the dishes of
        /// FoodCategories[i] and its descendants, and an entry is present even when it holds no
        /// dishes, so the indices stay aligned.
        /// </summary>
        public ObservableCollection<DishesGroup> DishGroupsForCategories
        {
            get; set;
        } = new ObservableCollection<DishesGroup>();

        private bool isPreviousEnabled;
        public bool IsPreviousEnabled
        {
            get => isPreviousEnabled;
            set
            {
                isPreviousEnabled = value;
                OnPropertyChanged("IsPreviousEnabled");
            }
        }

        private bool isNextEnabled;
        public bool IsNextEnabled
        {
            get => isNextEnabled;
            set
            {
                isNextEnabled = value;
                OnPropertyChanged("IsNextEnabled");
            }
        }

        private string restaurantName;
        public string RestaurantName
        {
            get => restaurantName;
            set
            {
                restaurantName = value;
                OnPropertyChanged("RestaurantName");
            }
        }

        /// <summary>
        /// Holds the dishes of the first group in DishGroups, copied after each index change made
        /// through ExecuteChangeCurrentCategoryIndexCommand.
        /// </summary>
        public ObservableCollection<DishModel> DishesList
        {
            get;set;
        } = new ObservableCollection<DishModel>();

        /// <summary>
        /// Holds the raw Dish objects from the last LoadAllDishes call. This is the input for the
        /// per-category grouping.
        /// </summary>
        private ObservableCollection<Dish> allDishes;
        public ObservableCollection<Dish> AllDishes
        {
            get { return allDishes; }
            set
            {
                allDishes = value;
                OnPropertyChanged("AllDishes");
            }
        }

        private ObservableCollection<Dish> szukajDishes;
        public ObservableCollection<Dish> SzukajDishes
        {
            get { return szukajDishes; }
            set
            {
                szukajDishes = value;
                OnPropertyChanged("SzukajDishes");
            }
        }

        private DishesGroup listOfSearchedDishes = new DishesGroup();
        public DishesGroup ListOfSearchedDishes
        {
            get => listOfSearchedDishes;
            set
            {
                listOfSearchedDishes = value;
                OnPropertyChanged("ListOfSearchedDishes");
            }
        }

        /// <summary>
        /// Refers to an element of DishGroupsForCategories, not to a copy. Clearing it therefore
        /// empties that shared group.
        /// </summary>
        private DishesGroup listOfDishesForCurrentCategory = new DishesGroup();
        public DishesGroup ListOfDishesForCurrentCategory
        {
            get => listOfDishesForCurrentCategory;
            set
            {
                listOfDishesForCurrentCategory = value;
                OnPropertyChanged("ListOfDishesForCurrentCategory");
            }
        }

        /// <summary>
        /// Filled once in the constructor. The third tab depends on the user type.
        /// </summary>
        private ObservableCollection<string> tabsNames { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> TabsNames
        {
            get => tabsNames;
            set
            {
                tabsNames = value;
                OnPropertyChanged("TabsNames");
            }
        }
        public string TabName = "";

        public ICommand GoToDetailCommand { get; protected set; }
        public ICommand ChangeCurrentCategoryIndexCommand { get; protected set; }
        public ICommand ChangeCurrentCardCategoryIndexCommand { get; protected set; }
        public ICommand RefreshCommand { get; protected set; }
        public ICommand GoToSearchCommand { get; protected set; }
        public ICommand GoToInfoCommand { get; protected set; }
        public ICommand OpenCallWaiterCommand { get; protected set; }
        public ICommand OpenTableReservationCommand { get; protected set; }
        public ICommand OpenPromoCommand { get; protected set; }
        public ICommand GoToKoszykCommand { get; protected set; }

        /// <summary>
        /// Each command forwards its binding parameter, or ignores it, and calls a private handler.
        /// All state starts empty until LoadAsync runs.
        /// </summary>
        public RestaurantCardMenuViewModel()
        {
            AllDishes = new ObservableCollection<Dish>();
            SzukajDishes = new ObservableCollection<Dish>();
            TabsNames.Add("O restauracji");
            TabsNames.Add("Wezwij kelnera");
            // The current user comes from DatabaseHelper. Guest users get only the first two tabs.
            if (!DatabaseHelper.GetCurrentUser().IsGuest)
            {
                TabsNames.Add("Zarezerwuj stolik");
            }
            GoToDetailCommand = new Command((p) => ExecuteGoToDetailCommand(p));
            ChangeCurrentCategoryIndexCommand = new Command((p) => ExecuteChangeCurrentCategoryIndexCommand(p));
            ChangeCurrentCardCategoryIndexCommand = new Command((p) => ExecuteChangeCurrentCardCategoryIndexCommand(p));
            RefreshCommand = new Command((p) => ExecuteRefreshCommand(p));
            GoToSearchCommand = new Command((p) => GoToSearch());
            GoToInfoCommand = new Command((p) => GoToInfo());
            OpenPromoCommand = new Command((p) => OpenPromo());
            OpenCallWaiterCommand = new Command((p) => OpenCallWaiter());
            OpenTableReservationCommand = new Command((p) => OpenTableReservation());
            GoToKoszykCommand = new Command((p) => OpenShoppingCard());
        }

        /// <summary>
        /// IsBusy is set and then cleared right after PushAsync is called without await. The guard
        /// therefore only blocks re-entry while the push call itself is starting, not until the
        /// page is shown. The other page-opening handlers below follow the same pattern.
        /// </summary>
        private void OpenPromo()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Shell.Current.Navigation.PushAsync(new OfferPage());
            IsBusy = false;
        }

        private void OpenCallWaiter()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Shell.Current.Navigation.PushAsync(new WaiterCallingPage());
            IsBusy = false;

        }

        private void OpenShoppingCard()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            AppShell.Current.Navigation.PushAsync(new ShoppingCardPage());
            IsBusy = false;
        }

        private void OpenTableReservation()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Shell.Current.Navigation.PushAsync(new TableReservationPage());
            IsBusy = false;

        }

        /// <summary>
        /// Sends the bundle request, then the promoted-dishes request, one after the other. It
        /// returns true when either list has at least one item. The OnlyWithDelivery preference,
        /// default 0, is passed as the dish filter.
        /// </summary>
        public async Task<bool> CheckPromo()
        {
            bool wynik = false;
            GetPromotionsResponse bundles = await HttpConnection.GetBundlePromotionsAsync();
            GetDishesResponse dishes = await HttpConnection.GetDishesOnPromotionAsync(Preferences.Get("OnlyWithDelivery", 0));
            if (bundles.Data.Count > 0 || dishes.Data.Count > 0)
                wynik = true;
            return wynik;
        }

        /// <summary>
        /// Example with 3 categories: index 0 gives previous false and next true, and index 2 gives
        /// previous true and next false. With no categories, Count - 1 is -1, so both flags are
        /// false at index 0.
        /// </summary>
        private void SetButtonsEnable()
        {
            IsPreviousEnabled = CurrentCategoryIndex > 0;
            IsNextEnabled = CurrentCategoryIndex < FoodCategories.Count - 1;
        }

        private void GoToSearch()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Shell.Current.Navigation.PushAsync(new RestaurantMenuSearchPage());
            IsBusy = false;
        }

        private void GoToInfo()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Application.Current.MainPage.Navigation.PushAsync(new InfoPage());
            IsBusy = false;
        }

        /// <summary>
        /// Expects p to be a FoodCategory from FoodCategories. It finds that category's position
        /// and shows the matching prebuilt group from DishGroupsForCategories without fetching
        /// anything.
        /// </summary>
        private async void ExecuteChangeCurrentCardCategoryIndexCommand(object p)
        {
            if (IsBusy) return;
            IsBusy = true;
            // Both collections are emptied before the switch and are not refilled here. Only
            // ListOfDishesForCurrentCategory carries the dishes for this command.
            DishGroups.Clear();
            DishesList.Clear();

            try
            {
                if(p != null)
                {
                    int currentIndex = 0;
                    // Linear search using ==. If p is not found, the loop ends with currentIndex
                    // equal to Count and the range check below keeps the old index.
                    for (currentIndex = 0; currentIndex < FoodCategories.Count; currentIndex++)
                    {
                        // A p of any other type makes the cast throw. The catch block then shows
                        // the error alert.
                        if ((FoodCategory)p == FoodCategories[currentIndex])
                        {
                            break;
                        }
                    }

                    // The index is applied only when the category's Id text parses as an int. For
                    // example, Id 12 gives "12" and passes the check. Any other Id leaves the
                    // index unchanged.
                    if(int.TryParse(((FoodCategory)p).Id.ToString(), out _))
                    {
                        if (currentIndex >= 0 && currentIndex < FoodCategories.Count)
                        {
                            CurrentCategoryIndex = currentIndex;
                        }
                    }
                }

                // The guard covers the case where LoadAllDishes has not built any groups yet. The
                // field is read directly because the setter above has already stored the new
                // value.
                if(DishGroupsForCategories.Count > 0)
                {
                    ListOfDishesForCurrentCategory = DishGroupsForCategories[currentCategoryIndex];
                }
            }
            catch (Exception)
            {
                // The return still runs the finally block, so IsBusy is cleared after the alert.
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), "Nieoczekiwany błąd.", GetResource("ok"));
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Expects p to be something whose text parses as an index, such as "2" from a command
        /// parameter. A null, unparsable or out-of-range p keeps the current index, and that
        /// category's dishes are fetched again.
        /// </summary>
        private async void ExecuteChangeCurrentCategoryIndexCommand(object p)
        {
            if (IsBusy) return;
            IsBusy = true;
            DishGroups.Clear();
            DishesList.Clear();
            try
            {
                if (p != null && (int.TryParse(p.ToString(), out int i)) && (i >= 0 && i < FoodCategories.Count))
                {

                    CurrentCategoryIndex = i;
                }

                // With no categories loaded, this indexer throws. The catch block below then shows
                // the unexpected-error alert.
                await LoadDishesFromCategory(FoodCategories[CurrentCategoryIndex]);

                // LoadDishesFromCategory has already set HeaderHeight by the same rule, so this
                // repeats that result.
                if (DishGroups != null && DishGroups.Count == 1)
                {
                    HeaderHeight = 1;
                }
                else
                    HeaderHeight = 40;
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), "Nieoczekiwany błąd.", GetResource("ok"));
                return;
            }
            finally
            {
                // Runs after success and after failure. Because the selected category's own group
                // is inserted at index 0, DishesList gets that category's direct dishes when it
                // has any, and otherwise the first subcategory's dishes.
                if (DishGroups.Count > 0)
                {
                    foreach (var item in DishGroups[0])
                    {
                        DishesList.Add(item);
                    }
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reloads categories and dishes from scratch. Errors are handled inside LoadAsync with an
        /// alert.
        /// </summary>
        private async void ExecuteRefreshCommand(object p)
        {
            await LoadAsync();
        }

        /// <summary>
        /// Fetches every dish with the delivery filter, then groups all of them by category in one
        /// pass over FoodCategories. It must run after FoodCategories is filled, or it produces no
        /// groups.
        /// </summary>
        private async Task LoadAllDishes()
        {
            AllDishes.Clear();
            GetDishesResponse allDishes = await HttpConnection.GetAllDishesAsync(Preferences.Get("OnlyWithDelivery", 0));
            foreach (var item in allDishes.Data)
            {
                AllDishes.Add(item);
            }

            DishGroupsForCategories = CheckAndAddItemsToCategories(AllDishes, FoodCategories);

            // When called from LoadAsync, DishGroups has just been cleared, so Count is 0 and
            // HeaderHeight becomes 40.
            if (DishGroups != null && DishGroups.Count == 1)
            {
                HeaderHeight = 1;
            }
            else
                HeaderHeight = 40;

            // LoadAsync sets the index to 0 just before this call, so after a load the first
            // category's group is shown.
            if (DishGroupsForCategories.Count > 0)
            {
                ListOfDishesForCurrentCategory = DishGroupsForCategories[currentCategoryIndex];
            }
        }

        /// <summary>
        /// Requests one category's dishes by its Id, cast to long, and rebuilds DishGroups from the
        /// response. Each dish goes through CheckAndAddItemToDishes, which drops dishes outside the
        /// category and its descendants.
        /// </summary>
        private async Task LoadDishesFromCategory(FoodCategory currentCategory)
        {
            GetDishesResponse response = await HttpConnection.GetDishesAsync((long)currentCategory.Id, Preferences.Get("OnlyWithDelivery", 0));
            DishGroups.Clear();
            foreach (var item in response.Data)
            {
                CheckAndAddItemToDishes(item, currentCategory);
            }

            if (DishGroups != null && DishGroups.Count == 1)
            {
                HeaderHeight = 1;
            }
            else
                HeaderHeight = 40;
        }

        /// <summary>
        /// For each category, scans every dish. Cost grows as categories times dishes. A dish joins
        /// the group when its category Id equals the category's Id or appears in DescendantsNode,
        /// so one dish can appear in both a parent's group and a child's group.
        /// </summary>
        private ObservableCollection<DishesGroup> CheckAndAddItemsToCategories(ObservableCollection<Dish> items, ObservableCollection<FoodCategory> allCategories)
        {
            ObservableCollection<DishesGroup> categories = new ObservableCollection<DishesGroup>();
            foreach (var currentCategory in allCategories)
            {
                DishesGroup dishes = new DishesGroup();
                foreach (var item in items)
                {
                    if ((currentCategory.DescendantsNode.Any(x => x == item.Category.Id) || item.Category.Id == currentCategory.Id))
                    {
                        // Falls back to missingImage when the dish has no photos. Otherwise it
                        // uses the API base URL plus the first photo's path, URL-decoded, so an
                        // escaped path such as a%20b.jpg ends as "a b.jpg".
                        string url = missingImage;
                        if (item.Photos.Count > 0)
                        {
                            url = System.Web.HttpUtility.UrlDecode(HttpConnection.CurrentApiUrl + item.Photos[0].Path.AbsolutePath);
                        }

                        StringBuilder tags = new StringBuilder();

                        // When the dish has no tag dictionary, TagsLabel stays an empty string.
                        if (item.Tags.Value.Dictionary != null)
                        {
                            // needComma turns true once the first tag has been
                            // written, so the separator goes only between tags. For example, tags
                            // "vegan" and "spicy" give "vegan, spicy".
                            bool needComma = false;
                            foreach (var tag in item.Tags.Value.Dictionary)
                            {
                                if (needComma)
                                    tags.Append(", ");
                                tags.Append(tag.Value);
                                needComma = true;
                            }
                        }

                        List<ConfigurationOfDishModel> listOfConfiguration = new List<ConfigurationOfDishModel>();
                        List<AdditionGroupModel> listOfAdditions = new List<AdditionGroupModel>();
                        // isChecked is reset to true at the start of each addition group and set
                        // to false after the first addition. As a result, only the first position
                        // of each configuration group starts selected. For example, positions A, B
                        // and C give A checked and B and C unchecked.
                        bool isChecked = false;

                        foreach (var addition in item.AdditionsGroupsList)
                        {
                            List<PositionModel> positions = new List<PositionModel>();
                            List<AdditionModel> additions = new List<AdditionModel>();
                            isChecked = true;
                            if (addition.AdditionGroup?.Additions != null)
                            {
                                foreach (var add in addition.AdditionGroup.Additions)
                                {
                                    if (addition.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                                    {
                                        // NameAndPrice shows the price only when it is above zero.
                                        // For example, a name "Cheese" with price 5 gives "Cheese
                                        // + 5 PLN", and a price of 0 gives just the name, or an
                                        // empty string when the name is null.
                                        positions.Add(new PositionModel()
                                        {
                                            Id = (long)add.Id,
                                            Name = add.Name,
                                            NameAndPrice = add.Price > 0 ? $"{add.Name} + {add.Price} PLN" : add.Name ?? "",
                                            Price = (decimal)add.Price,
                                            IsChecked = isChecked
                                        });
                                    }
                                    else if (addition.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                                    {
                                        additions.Add(new AdditionModel()
                                        {
                                            Id = add.Id,
                                            NameAndPrice = add.Price > 0 ? $"{add.Name} + {add.Price} PLN" : add.Name ?? "",
                                            Name = add.Name,
                                            Price = add.Price
                                        });
                                    }

                                    isChecked = false;
                                }

                                // A group is kept only when its Additions list is non-null. A
                                // group whose type is neither Configuration nor Selection produces
                                // nothing, even though its items were iterated.
                                if (addition.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                                {
                                    listOfConfiguration.Add(new ConfigurationOfDishModel()
                                    {
                                        NameOfConfiguration = addition.AdditionGroup.Name,
                                        ListOfPositions = positions
                                    });
                                }
                                else if (addition.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                                {
                                    listOfAdditions.Add(new AdditionGroupModel()
                                    {
                                        Name = addition.AdditionGroup.Name,
                                        Id = (long)addition.AdditionGroupId,
                                        Items = additions
                                    });
                                }
                            }
                        }

                        // Price takes the promotion price and OldPrice the regular price.
                        // ActivePromotion is true only when the regular price is higher. For
                        // example, 30 and 25 give true, while equal prices give false.
                        dishes.Add(new DishModel()
                        {
                            Id = (long)item.Id,
                            Name = item.Name,
                            Description = item.Description,
                            WaitTime = item.TimeWait.ToString(),
                            ImageSource = url,
                            TagsLabel = tags.ToString(),
                            Price = item.PromotionPrice,
                            OldPrice = item.Price,
                            ActivePromotion = item.Price > item.PromotionPrice,
                            Delivery = item.Delivery,
                            AdditionsGroup = listOfAdditions,
                            DishConfigurations = listOfConfiguration
                        });
                    }
                }
                // The group is added even when empty, which keeps DishGroupsForCategories aligned
                // index for index with FoodCategories.
                categories.Add(dishes);
            }

            return categories;
        }

        /// <summary>
        /// Builds the same DishModel as CheckAndAddItemsToCategories, with the same image, tag,
        /// addition and price rules. It adds the model to a DishGroups entry keyed by the dish's
        /// own category name instead of by the selected category.
        /// </summary>
        private void CheckAndAddItemToDishes(Dish item, FoodCategory currentCategory)
        {
            bool isSubcategory = currentCategory.DescendantsNode.Any(x => x == item.Category.Id);
            if (!(isSubcategory || item.Category.Id == currentCategory.Id))
                return;
            string url = missingImage;
            if (item.Photos.Count > 0)
            {
                url = System.Web.HttpUtility.UrlDecode(HttpConnection.CurrentApiUrl + item.Photos[0].Path.AbsolutePath);
            }
            string categoryName = item.Category.Name;
            // Matches by Header text, so different categories that share a name merge into one
            // group. Duplicates cannot arise because a group is only created when none matches.
            var categoryGroup = DishGroups.SingleOrDefault(x => x.Header == categoryName);

            if (categoryGroup == null)
            {
                categoryGroup = new DishesGroup
                {
                    Header = categoryName,
                    IsSubcategory = isSubcategory
                };
                // The selected category's direct group goes to the front, and subcategory groups
                // are appended in order of first appearance. For example, a dish from subcategory
                // "Pizza" arriving before one from the main category still gives the order [main,
                // Pizza].
                if (isSubcategory)
                    DishGroups.Add(categoryGroup);
                else
                    DishGroups.Insert(0, categoryGroup);
            }
            StringBuilder tags = new StringBuilder();

            if (item.Tags.Value.Dictionary != null)
            {
                bool needComma = false;
                foreach (var tag in item.Tags.Value.Dictionary)
                {
                    if (needComma)
                        tags.Append(", ");
                    tags.Append(tag.Value);
                    needComma = true;
                }
            }

            List<ConfigurationOfDishModel> listOfConfiguration = new List<ConfigurationOfDishModel>();
            List<AdditionGroupModel> listOfAdditions = new List<AdditionGroupModel>();
            bool isChecked = false;

            foreach (var addition in item.AdditionsGroupsList)
            {
                List<PositionModel> positions = new List<PositionModel>();
                List<AdditionModel> additions = new List<AdditionModel>();
                // The same first-position preselection applies here as in
                // CheckAndAddItemsToCategories, so only the first configuration option of each
                // group starts checked.
                isChecked = true;
                if (addition.AdditionGroup?.Additions != null)
                {
                    foreach (var add in addition.AdditionGroup.Additions)
                    {
                        if (addition.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                        {
                            positions.Add(new PositionModel()
                            {
                                Id = (long)add.Id,
                                Name = add.Name,
                                NameAndPrice = add.Price > 0 ? $"{add.Name} + {add.Price} PLN" : add.Name ?? "",
                                Price = (decimal)add.Price,
                                IsChecked = isChecked
                            });
                        }
                        else if (addition.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                        {
                            additions.Add(new AdditionModel()
                            {
                                Id = add.Id,
                                NameAndPrice = add.Price > 0 ? $"{add.Name} + {add.Price} PLN" : add.Name ?? "",
                                Name = add.Name,
                                Price = add.Price
                            });
                        }

                        isChecked = false;
                    }

                    // As above, the collected positions or additions become a group only for
                    // Configuration or Selection types.
                    if (addition.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                    {
                        listOfConfiguration.Add(new ConfigurationOfDishModel()
                        {
                            NameOfConfiguration = addition.AdditionGroup.Name,
                            ListOfPositions = positions
                        });
                    }
                    else if (addition.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                    {
                        listOfAdditions.Add(new AdditionGroupModel()
                        {
                            Name = addition.AdditionGroup.Name,
                            Id = (long)addition.AdditionGroupId,
                            Items = additions
                        });
                    }
                }
            }

            // The dish always lands in categoryGroup, which is either the existing group with this
            // category name or the one created above.
            categoryGroup.Add(new DishModel()
            {
                Id = (long)item.Id,
                Name = item.Name,
                Description = item.Description,
                WaitTime = item.TimeWait.ToString(),
                ImageSource = url,
                TagsLabel = tags.ToString(),
                Price = item.PromotionPrice,
                OldPrice = item.Price,
                ActivePromotion = item.Price > item.PromotionPrice,
                Delivery = item.Delivery,
                AdditionsGroup = listOfAdditions,
                DishConfigurations = listOfConfiguration
            });
        }

        /// <summary>
        /// Takes the tapped DishModel, resets its Count to 1 and opens its detail page. PushAsync
        /// is awaited here, so IsBusy stays set until the push completes. A p of any other type is
        /// ignored.
        /// </summary>
        private async void ExecuteGoToDetailCommand(object p)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                var dish = p as DishModel;
                if (dish != null)
                {
                    // The same DishModel instance stays in the menu lists, so the detail page
                    // starts from a quantity of 1 each time it opens.
                    dish.Count = 1;
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(dish));
                }

            }
            catch (Exception)
            {
                // The exception is passed on unchanged after the finally block has cleared IsBusy.
                throw;
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Sets IsBusy without checking it first, so a load runs even while another command is
        /// busy. It clears all lists, fetches categories, resets the index and then groups all
        /// dishes. A null response shows a connection alert and leaves the categories empty.
        /// </summary>
        public async Task LoadAsync()
        {
            IsBusy = true;
            IsListEmpty = false;
            try
            {
                DishGroups.Clear();
                FoodCategories.Clear();
                DishesList.Clear();
                // This empties the group object the property refers to, which belongs to the
                // previous DishGroupsForCategories. LoadAllDishes replaces that collection
                // afterwards.
                ListOfDishesForCurrentCategory.Clear();
                GetFoodCategoriesResponse response = await HttpConnection.GetFoodCategoriesAsync(Preferences.Get("OnlyWithDelivery", 0));
                if (response == null || response.Data == null)
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("connectionError"), GetResource("ok"));
                    return;
                }

                foreach (var item in response.Data)
                {
                    FoodCategories.Add(item);
                }
                // The index is reset before LoadAllDishes because that method picks the shown
                // group by the current index. Setting the index here also recomputes the buttons
                // for the new category count.
                CurrentCategoryIndex = 0;
                await LoadAllDishes();
            }
            catch (Exception)
            {
                // Any failure while fetching or grouping shows the cannotLoadData alert. The lists
                // keep whatever was added before the failure.
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("cannotLoadData"), GetResource("ok"));
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
