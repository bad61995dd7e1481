/*
 * Stores the shopping cart, users and delivery addresses in a local SQLite database reached
 * through a platform-supplied connection. Every cart query is scoped to the first stored User and
 * the restaurant currently selected in App, so a User row must exist before cart or address
 * methods run. Cart methods turn DishModel objects into ShoppingCardDish rows and back, flattening
 * checked options into sorted id strings so identical configurations land in one row. Each cart
 * change raises ShoppingCardChanged with a null sender so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VirtualWaiter.Interfaces;
using VirtualWaiter.Models;
using VirtualWaiter.Models.SQLite;
using VirtualWaiter.ViewModels;
using Xamarin.Forms;

namespace VirtualWaiter.Helpers
{
    public static class DatabaseHelper
    {
        /// <summary>
        /// Opened once by the static constructor and shared by every method; the class adds no
        /// locking around it.
        /// </summary>
        private static readonly SQLite.SQLiteConnection sqliteConnection;

        /// <summary>
        /// Raised with a null sender after each cart insert, update or delete;
        /// DeleteAllUserDishesFromShoppingCard raises it once per removed row and once more at the
        /// end.
        /// </summary>
        public static event EventHandler<EventArgs> ShoppingCardChanged;
        public static string DbFileName => "EWaiter.db";

        /// <summary>
        /// Runs on first use of any member, so an ISQLite implementation must already be registered
        /// with DependencyService by then.
        /// </summary>
        static DatabaseHelper()
        {
            sqliteConnection = DependencyService.Get<ISQLite>().GetConnection();
            CreateDbTables();
        }

        /// <summary>
        /// The cart table is dropped and recreated here, so cart rows do not outlive one run of the
        /// app, while User and Address rows persist. A failure shows a localized alert instead of
        /// being rethrown.
        /// </summary>
        private async static void CreateDbTables()
        {
            try
            {
                sqliteConnection.DropTable<ShoppingCardDish>();
                sqliteConnection.CreateTable<User>();
                sqliteConnection.CreateTable<Address>();
                sqliteConnection.CreateTable<ShoppingCardDish>();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(ShellNavigationViewModel.GetResource("error"), ShellNavigationViewModel.GetResource("oops"), ShellNavigationViewModel.GetResource("ok"));
            }
        }

        /// <summary>
        /// Matches on dish id, user, restaurant and the exact id strings built by
        /// CheckAndAddAdditions, so AdditionsIds and ConfigurationIds must be filled in before the
        /// call; a dish with different checked options gives a different row.
        /// </summary>
        public static ShoppingCardDish FindDish(DishModel dish)
        {
            var userid = GetCurrentUser().UserId;
            var restaurantHostname = App.SelectedRestaurantHostname;
            return sqliteConnection.Table<ShoppingCardDish>().FirstOrDefault(x => x.DishId == dish.Id && x.UserId == userid && x.AdditionsIds == dish.AdditionsIds && x.ConfigurationIds == dish.ConfigurationIds && x.RestaurantHostname == restaurantHostname);
        }

        public static bool AddDishToShoppingCard(DishModel dish)
        {
            if (dish == null)
            {
                return false;
            }

            var user = GetCurrentUser();
            var restaurantHostname = App.SelectedRestaurantHostname;
            var priceWithAdditions = dish.Price;
            // Fills the dish's id strings and label first, because FindDish compares those strings
            // to decide between insert and update.
            CheckAndAddAdditions(dish, ref priceWithAdditions, out var additionsIds, out var configurationIds, out var additionsLabel);
            dish.ConfigurationIds = configurationIds;
            dish.AdditionsIds = additionsIds;
            dish.AdditionsLabel = additionsLabel;

            var find = FindDish(dish);
            // A matching row whose Count is 0 is handled like no match.
            if (find == null || find.Count == 0)
            {
                // Bundle ids are stored as one string, each followed by ';', e.g. [4, 9] becomes
                // "4;9;".
                var sb = new StringBuilder();
                foreach (var item in dish.BundleIds)
                {
                    sb.Append(item);
                    sb.Append(';');
                }

                var forAdd = new ShoppingCardDish()
                {
                    DishId = dish.Id,
                    Name = dish.Name,
                    Price = priceWithAdditions,
                    Description = dish.Description,
                    Currency = dish.Currency,
                    ImageSource = dish.ImageSource,
                    WaitTime = dish.WaitTime,
                    AdditionsLabel = dish.AdditionsLabel,
                    BundleLabel = dish.BundleLabel,
                    Count = dish.Count,
                    AddDate = DateTime.Now,
                    AdditionsIds = dish.AdditionsIds,
                    ConfigurationIds = dish.ConfigurationIds,
                    BundleIds = sb.ToString(),
                    UserId = user.UserId,
                    RestaurantHostname = restaurantHostname,
                    IsDeliveryAddressActive = dish.Delivery
                };
                sqliteConnection.Insert(forAdd);
            }
            else
            {
                // Same dish and same options already in the cart: only the quantity grows, e.g. 2
                // stored plus 1 added gives 3, and the stored unit price is kept.
                find.Count += dish.Count;
                sqliteConnection.Update(find);
            }

            ShoppingCardChanged?.Invoke(null, EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// Walks every checked configuration position and then every checked addition, adding their
        /// prices to the base price and building two id strings plus one display label. Example:
        /// base 10, checked configuration ids 7 (Large, 2) and 3 (Cheese, 1.5) give
        /// configurationIds "3;7;", label "large, cheese" and price 13.5.
        /// </summary>
        private static void CheckAndAddAdditions(DishModel dish, ref decimal priceWithAdditions, out string additionsIds, out string configurationIds, out string additionsLabel)
        {
            var configurationsPricesSum = 0.0M;
            var additions = new List<long>();
            var configurations = new List<long>();
            const string separator = ", ";
            var sbIds = new StringBuilder();
            var sbAdditions = new StringBuilder();
            foreach (var item in dish.DishConfigurations)
            {
                foreach (var configurationItem in item.ListOfPositions)
                {
                    if (configurationItem.IsChecked)
                    {
                        sbAdditions.Append(configurationItem.Name.ToLower());
                        sbAdditions.Append(separator);
                        configurations.Add(configurationItem.Id);
                        configurationsPricesSum += configurationItem.Price;
                    }
                }
            }

            // Ids are sorted so the stored string does not depend on the order options were
            // checked; the label keeps check order.
            var sortedConfigurations = configurations.OrderBy(q => q).ToList();
            foreach (var item in sortedConfigurations)
            {
                sbIds.Append(item);
                sbIds.Append(';');
            }
            configurationIds = sbIds.ToString();
            // The builder is reused for the addition ids, so it has to be emptied here.
            sbIds.Clear();

            foreach (var additionItem in dish.AdditionsGroup)
            {
                foreach (var item in additionItem.Items)
                {
                    if (item.IsChecked)
                    {
                        sbAdditions.Append(item.Name.ToLower());
                        sbAdditions.Append(separator);
                        // Addition ids and prices are nullable; Value is read directly, so a
                        // checked item needs both set.
                        additions.Add(item.Id.Value);
                        configurationsPricesSum += item.Price.Value;
                    }
                }
            }

            var sortedAdditions = additions.OrderBy(q => q).ToList();
            foreach (var item in sortedAdditions)
            {
                sbIds.Append(item);
                sbIds.Append(';');
            }

            additionsIds = sbIds.ToString();
            priceWithAdditions = priceWithAdditions + configurationsPricesSum;

            additionsLabel = sbAdditions.ToString();

            // Drops the trailing ", " left by the last option; an empty label stays empty.
            if (!string.IsNullOrEmpty(additionsLabel))
            {
                additionsLabel = additionsLabel.Substring(0, additionsLabel.Length - 2);
            }
        }

        /// <summary>
        /// Rebuilds DishModels for the current user and restaurant, oldest first. The stored id
        /// strings are turned back into a single AdditionGroupModel whose items carry only Id and
        /// Type: configuration ids get Type Configuration and addition ids Type Selection.
        /// </summary>
        public static List<DishModel> GetAllUserDishesFromShoppingCard()
        {
            var user = GetCurrentUser();
            var restaurantHostname = App.SelectedRestaurantHostname;
            var dishes = sqliteConnection.Table<ShoppingCardDish>().Where(u => u.UserId == user.UserId && u.RestaurantHostname == restaurantHostname).OrderBy(x => x.AddDate).ToList();
            var result = new List<DishModel>();
            foreach (var item in dishes)
            {
                var additions = new List<AdditionModel>();
                if (item.ConfigurationIds != null)
                {
                    var splitted = item.ConfigurationIds.Split(';');
                    foreach (var id in splitted)
                    {
                        // The trailing ';' leaves an empty last piece after Split, which is
                        // skipped here.
                        if (!string.IsNullOrWhiteSpace(id))
                        {
                            additions.Add(new AdditionModel() { Id = long.Parse(id), Type = (int)AdditionGroupType.Configuration });
                        }
                    }
                }

                if (item.AdditionsIds != null)
                {
                    var splitted = item.AdditionsIds.Split(';');
                    foreach (var id in splitted)
                    {
                        if (!string.IsNullOrWhiteSpace(id))
                        {
                            additions.Add(new AdditionModel() { Id = long.Parse(id), Type = (int)AdditionGroupType.Selection });
                        }
                    }
                }

                var bundles = new List<long>();
                // TryParse quietly skips the empty piece after the final ';' and anything
                // non-numeric.
                var splittedBundles = item.BundleIds.Split(';');
                foreach (var bundle in splittedBundles)
                {
                    if (long.TryParse(bundle, out var bId))
                    {
                        bundles.Add(bId);
                    }
                }

                result.Add(new DishModel()
                {
                    Id = item.DishId,
                    Name = item.Name,
                    Price = item.Price,
                    Description = item.Description,
                    Currency = item.Currency,
                    ImageSource = item.ImageSource,
                    WaitTime = item.WaitTime,
                    AdditionsLabel = item.AdditionsLabel,
                    BundleLabel = item.BundleLabel,
                    BundleIds = bundles,
                    Count = item.Count,
                    AdditionsIds = item.AdditionsIds,
                    ConfigurationIds = item.ConfigurationIds,
                    AdditionsGroup = new List<AdditionGroupModel>() { new AdditionGroupModel() { Items = additions } },
                    Delivery = item.IsDeliveryAddressActive
                });
            }

            return result;
        }

        /// <summary>
        /// Removes rows one at a time through DeleteDishFromShoppingCard, which finds each row
        /// again from the id strings copied into the rebuilt models.
        /// </summary>
        public static void DeleteAllUserDishesFromShoppingCard()
        {
            var dishes = GetAllUserDishesFromShoppingCard();
            foreach (var item in dishes)
            {
                DeleteDishFromShoppingCard(item);
            }
            ShoppingCardChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Locates the row with FindDish, so the model's AdditionsIds and ConfigurationIds must
        /// match the stored strings; when nothing matches it returns without raising the event.
        /// </summary>
        public static void DeleteDishFromShoppingCard(DishModel model)
        {
            var find = FindDish(model);
            if (find == null)
            {
                return;
            }
            sqliteConnection.Delete<ShoppingCardDish>(find.Id);
            ShoppingCardChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the row as given, keyed by its primary key, with no user or restaurant check.
        /// </summary>
        public static void UpdateShoppingCardDish(ShoppingCardDish dish)
        {
            if (dish == null)
            {
                return;
            }
            sqliteConnection.Update(dish);
            ShoppingCardChanged?.Invoke(null, EventArgs.Empty);
        }

        public static List<User> GetAllUsers()
        {
            return sqliteConnection.Table<User>().ToList();
        }

        /// <summary>
        /// Clears every User row; addresses linked to those users are left in their table.
        /// </summary>
        public static void DeleteAllUsers()
        {
            sqliteConnection.DeleteAll<User>();
        }

        public static void AddUser(User user)
        {
            if (user == null)
            {
                return;
            }
            sqliteConnection.Insert(user);
        }

        public static void UpdateUser(User user)
        {
            if (user == null)
            {
                return;
            }
            sqliteConnection.Update(user);
        }

        /// <summary>
        /// The first User row in the table is treated as the signed-in user; null when the table is
        /// empty.
        /// </summary>
        public static User GetCurrentUser()
        {
            return sqliteConnection.Table<User>().FirstOrDefault();
        }

        public static List<Address> GetAllUserAddresses()
        {
            var currentUsser = GetCurrentUser();
            return sqliteConnection.Table<Address>().Where(x => x.UserId == currentUsser.UserId).ToList();
        }

        public static void DeleteAllUserAddresses()
        {
            var addresses = GetAllUserAddresses();
            foreach (var item in addresses)
            {
                sqliteConnection.Delete(item);
            }
        }

        /// <summary>
        /// Overwrites any UserId already on the model with the current user's id before inserting.
        /// </summary>
        public static void AddAddress(Address model)
        {
            if (model == null)
            {
                return;
            }
            var user = GetCurrentUser();
            model.UserId = user.UserId;
            sqliteConnection.Insert(model);
        }

        /// <summary>
        /// The update only happens when the address belongs to the current user; otherwise the call
        /// does nothing.
        /// </summary>
        public static void UpdateAddress(Address model)
        {
            if (model == null)
            {
                return;
            }
            var user = GetCurrentUser();
            if (model.UserId == user.UserId)
            {
                sqliteConnection.Update(model);
            }
        }

        /// <summary>
        /// Same ownership rule as UpdateAddress: addresses of another user are left in place.
        /// </summary>
        public static void DeleteAddress(Address model)
        {
            if (model == null)
            {
                return;
            }
            var user = GetCurrentUser();
            if (model.UserId == user.UserId)
            {
                sqliteConnection.Delete(model);
            }
        }
    }
}
