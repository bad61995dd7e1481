/*
 * Fetches bundle promotions and discounted dishes from HttpConnection and turns each into a
 * DishModel in the observable Items list, with dishes added before bundles. Both converters sort a
 * dish's addition groups the same way: configuration groups become lists of positions with the
 * first one preselected, and selection groups become lists of optional additions. The inherited
 * IsBusy flag is set while loading and while navigating, and GoToDetailCommand uses it to ignore
 * taps that arrive during either. Tapping an entry resets its Count to 1 and opens its detail
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Models;
using System.Threading.Tasks;
using VirtualWaiter.Views;
using System.ComponentModel;
using System.Linq;
using System.Web;
using Xamarin.Essentials;

namespace VirtualWaiter.ViewModels
{
    public class OffersViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// Emptied at the start of each LoadAsync and refilled in order: promotion dishes first,
        /// then BUNDLE promotions.
        /// </summary>
        public ObservableCollection<DishModel> Items { get; set; } = new ObservableCollection<DishModel>();

        bool isEmpty;
        /// <summary>
        /// Raises change notification on every set, even when the value has not changed.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
            set
            {
                isEmpty = value;

                OnPropertyChanged(nameof(IsEmpty));

            }
        }

        public System.Windows.Input.ICommand GoToDetailCommand { get; protected set; }

        public OffersViewModel()
        {
            // The command parameter is passed through unchanged; anything that is not a DishModel
            // is ignored by the handler.
            GoToDetailCommand = new Command((p) => { ExecuteGoToDetailCommand(p); });

        }

        /// <summary>
        /// Both requests are awaited one after the other before anything is added, so Items stays
        /// empty until both have answered.
        /// </summary>
        public async Task LoadAsync()
        {
            IsBusy = true;
            try
            {
                Items.Clear();

                var bundles = await HttpConnection.GetBundlePromotionsAsync();

                // A stored OnlyWithDelivery preference is sent with the request; it reads as 0
                // when the preference has never been stored.
                var itemsResponse = await HttpConnection.GetDishesOnPromotionAsync(Preferences.Get("OnlyWithDelivery", 0));

                // If either response or its Data is null, an alert is shown and nothing is added,
                // so a partial result is never displayed.
                if (bundles == null || bundles.Data == null || itemsResponse == null || itemsResponse.Data == null)
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("connectionError"), GetResource("ok"));
                    return;
                }

                foreach (var dish in itemsResponse.Data)
                {
                    CheckAndAddItemToDishes(dish);
                }

                foreach (var promotion in bundles.Data)
                {
                    // Promotions of any other type are skipped, so only bundles become entries
                    // here.
                    if (promotion.Type == (long)PromotionTypes.BUNDLE)
                    {
                        AddBundleToDishes(promotion);
                    }
                }

                IsEmpty = !(Items.Count > 0);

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
        /// Builds one DishModel from a promoted dish and appends it to Items, using the promotion
        /// price as the price and the regular price as the crossed-out one.
        /// </summary>
        private void CheckAndAddItemToDishes(Dish item)
        {
            // With at least one photo, the first photo's path is appended to the current API base
            // URL and URL-decoded; otherwise the shared placeholder image is kept.
            string image = missingImage;

            if (item.Photos.Count > 0)
            {
               image = System.Web.HttpUtility.UrlDecode(HttpConnection.CurrentApiUrl + item.Photos[0].Path.AbsolutePath);
            }


            StringBuilder tags = new StringBuilder();

            // Tag values are joined in dictionary order with ", ", so values "vegan" and "spicy"
            // give "vegan, spicy"; without a dictionary the label is empty.
            if (item.Tags.Value.Dictionary != null)
            {
                bool afterFirst = false;
                foreach (var tag in item.Tags.Value.Dictionary)
                {
                    if (afterFirst)
                    {
                        tags.Append(", ");
                    }

                    tags.Append(tag.Value);
                    afterFirst = true;
                }
            }


            var configurationsOfDish = new List<ConfigurationOfDishModel>();

            var additionGroup = new List<AdditionGroupModel>();

            var checkOne = false;

            foreach (var group in item.AdditionsGroupsList)
            {
                var PositionsModelList = new List<PositionModel>();

                var AdditionModelList = new List<AdditionModel>();

                // Set to true at the start of each group and cleared after that group's first
                // addition, so only the first position of every configuration group starts
                // checked.
                checkOne = true;

                if (group.AdditionGroup?.Additions != null)
                {
                    foreach (var addition in group.AdditionGroup.Additions)
                    {

                        if (group.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                        {
                            // NameAndPrice shows the surcharge only when the price is above zero;
                            // for example, price 5 gives "Ham + 5 PLN", while price 0 or none
                            // gives just the name.
                            PositionsModelList.Add(new PositionModel
                            {
                                Id = addition.Id.Value,
                                Name = addition.Name,
                                NameAndPrice = addition.Price > 0 ?
                                             string.Format("{0} + {1} PLN", addition.Name, addition.Price)
                                             : addition.Name ?? "",
                                Price = addition.Price.Value,
                                IsChecked = checkOne,
                            });
                        }
                        else if (group.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                        {
                            AdditionModelList.Add(new AdditionModel
                            {
                                Id = addition.Id,
                                NameAndPrice = addition.Price > 0 ?
                                             string.Format("{0} + {1} PLN", addition.Name, addition.Price)
                                             : addition.Name ?? "",
                                Name = addition.Name,
                                Price = addition.Price,
                            });
                        }

                        checkOne = false;
                    }

                    // Groups with no additions, or of any other type, contribute nothing to the
                    // model.
                    if (group.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                    {
                        configurationsOfDish.Add(new ConfigurationOfDishModel
                        {
                            NameOfConfiguration = group.AdditionGroup.Name,
                            ListOfPositions = PositionsModelList,
                        });
                    }
                    else if (group.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                    {
                        additionGroup.Add(new AdditionGroupModel { Name = group.AdditionGroup.Name, Id = group.AdditionGroupId.Value, Items = AdditionModelList });
                    }
                }
            }


            Items.Add(new DishModel
            {
                Id = item.Id.Value,
                Name = item.Name,
                Description = item.Description,
                WaitTime = item.TimeWait.ToString(),
                ImageSource = image,
                TagsLabel = tags.ToString(),
                Price = item.PromotionPrice,
                OldPrice = item.Price,
                ActivePromotion = item.Price > item.PromotionPrice,
                Delivery = item.Delivery,
                AdditionsGroup = additionGroup,
                DishConfigurations = configurationsOfDish,
            });
        }

        /// <summary>
        /// Merges all dishes of one bundle into a single DishModel whose price is the bundle price
        /// and whose old price is rebuilt from the discount.
        /// </summary>
        private void AddBundleToDishes(Promotion promotion)
        {
            // Any exception while building the bundle is swallowed, so that bundle is silently
            // left out and loading carries on with the rest.
            try
            {

                string image = missingImage;

                if (promotion.Photo != null)
                {
                   image = System.Web.HttpUtility.UrlDecode(HttpConnection.CurrentApiUrl + promotion.Photo.Path.AbsolutePath);
                }


                // The wait time starts at 5 and rises to the longest TimeWait among the bundle's
                // dishes; for example, dishes with 3 and 12 give 12.
                long time = 5;

                var bundleText = new StringBuilder();
                bool first = true;

                var bundleIds = new List<long>();

                var configurationsOfDish = new List<ConfigurationOfDishModel>();

                var additionGroup = new List<AdditionGroupModel>();

                bool checkOne = false;
                bool hasNonDeliveryDish = false;

                foreach (var bundle in promotion.Bundle)
                {
                    // A null entry ends the loop, so the dishes read before it still make up the
                    // bundle.
                    if (bundle?.Dish == null) { break; }
                    // When the delivery-only preference is 1 and any dish lacks delivery, the loop
                    // stops and the flag keeps the whole bundle out of Items.
                    if (!bundle.Dish.Delivery && Preferences.Get("OnlyWithDelivery", 0) == 1)
                    {

                        hasNonDeliveryDish = true;
                        break;
                    }

                    if (bundle.Dish.AdditionsGroupsList != null)
                    {
                        foreach (var group in bundle.Dish.AdditionsGroupsList)
                        {
                            var PositionsModelList = new List<PositionModel>();

                            var AdditionModelList = new List<AdditionModel>();

                            checkOne = true;

                            if (group.AdditionGroup?.Additions != null)
                            {


                                foreach (var addition in group.AdditionGroup.Additions)
                                {


                                    if (group.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                                    {
                                        PositionsModelList.Add(new PositionModel
                                        {
                                            Id = addition.Id.Value,
                                            Name = addition.Name,
                                            NameAndPrice = addition.Price > 0 ?
                                                         string.Format("{0} + {1} PLN", addition.Name, addition.Price)
                                                         : addition.Name ?? "",
                                            Price = addition.Price.Value,
                                            IsChecked = checkOne,
                                        });
                                    }
                                    else if (group.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                                    {
                                        AdditionModelList.Add(new AdditionModel
                                        {
                                            Id = addition.Id,
                                            NameAndPrice = addition.Price > 0 ?
                                                         string.Format("{0} + {1} PLN", addition.Name, addition.Price)
                                                         : addition.Name ?? "",
                                            Name = addition.Name,
                                            Price = addition.Price,
                                        });
                                    }


                                    checkOne = false;
                                }

                                if (group.AdditionGroup.Type == (long)AdditionGroupType.Configuration)
                                {
                                    configurationsOfDish.Add(new ConfigurationOfDishModel
                                    {
                                        NameOfConfiguration = $"{bundle.Dish.Name} - {group.AdditionGroup.Name}",
                                        ListOfPositions = PositionsModelList,
                                    });
                                }
                                else if (group.AdditionGroup.Type == (long)AdditionGroupType.Selection)
                                {
                                    additionGroup.Add(new AdditionGroupModel { Name = group.AdditionGroup.Name, Id = group.AdditionGroupId.Value, Items = AdditionModelList });
                                }
                            }
                        }
                    }


                    // The ids keep the bundle's dish order, matching the " + "-joined text built
                    // below, such as "Pizza + Cola".
                    bundleIds.Add(bundle.Dish.Id.Value);

                    if (!first)
                        bundleText.Append(" + ");
                    first = false;
                    bundleText.Append(bundle.Dish.Name);

                    if (bundle.Dish.TimeWait.HasValue)
                    {
                        time = bundle.Dish.TimeWait.Value > time ? bundle.Dish.TimeWait.Value : time;
                    }
                }


                decimal priceBeforeDiscount = 0.0m;

                var remainingPercent = 100.0m - promotion.Value;

                // For a percentage discount the old price is the bundle price divided by the
                // remaining share: a value of 20 with a bundle price of 40 gives 100 * 40 / 80 =
                // 50. A value of 100 divides by zero, and the throw is caught below, so that
                // bundle is dropped. For an amount discount, 40 + 10 gives 50. Any other value
                // type leaves the old price at 0.
                if (promotion.TypeValue == (long)PromotionValueType.PERCENTAGE)
                {
                    priceBeforeDiscount = 100.0m * promotion.BundlePrice.Value / remainingPercent;
                }
                else if (promotion.TypeValue == (long)PromotionValueType.AMOUNT)
                {
                    priceBeforeDiscount = promotion.BundlePrice.Value + promotion.Value;
                }


                if (!hasNonDeliveryDish)
                {

                    Items.Add(new DishModel
                    {
                        Name = GetResource("bundle"),
                        Description = bundleText.ToString(),
                        BundleLabel = bundleText.ToString(),
                        WaitTime = time.ToString(),
                        ImageSource = image,
                        TagsLabel = string.Empty,
                        Price = promotion.BundlePrice.Value,
                        OldPrice = priceBeforeDiscount,
                        ActivePromotion = true,
                        AdditionsGroup = additionGroup,
                        BundleIds = bundleIds,
                        DishConfigurations = configurationsOfDish,
                    });

                }


            }
            catch (Exception)
            {
            }




        }

        /// <summary>
        /// async void, because it is called from the command's action; the IsBusy check drops taps
        /// that arrive while loading or while a page is being pushed.
        /// </summary>
        private async void ExecuteGoToDetailCommand(object p)
        {


            if (IsBusy) return;

            IsBusy = true;

            try
            {

                var detailItem = p as DishModel;
                if (detailItem != null)
                {
                    // The DishModel is taken from Items by reference, so resetting Count also
                    // changes the list entry before the detail page opens with it.
                    detailItem.Count = 1;
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(detailItem), true);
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

    }
}
