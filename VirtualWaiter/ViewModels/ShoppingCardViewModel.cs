/*
 * Backs the shopping cart page: it loads the user's cart dishes from the local database into Items
 * and keeps each quantity change in step between the bound DishModel and its stored entity. The
 * total shown is computed from the database, not from Items, so every change writes the store
 * before RecalculateSummaryPrice runs. ItemsChanged is raised for each change to Items so a page
 * can react to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Views;
using Xamarin.Forms;
namespace VirtualWaiter.ViewModels
{
    public class ShoppingCardViewModel : ShellNavigationViewModel
    {
        decimal summaryPriceBrutto;

        public event EventHandler<EventArgs> ItemsChanged;
        public ObservableCollection<DishModel> Items { get; set; } = new ObservableCollection<DishModel>();
        public ICommand GoToSubmitCommand { get; protected set; }
        public ICommand RemoveItemCommand { get; private set; }
        public ICommand IncreaseItemCountCommand { get; private set; }
        public ICommand DecreaseItemCountCommand { get; private set; }
        public decimal SummaryPriceBrutto { get => summaryPriceBrutto; set 
            {
                summaryPriceBrutto = value;
                OnPropertyChanged(nameof(SummaryPriceBrutto));
            }
        }

        public ShoppingCardViewModel()
        {
            GoToSubmitCommand = new Command(p => ExecuteGoToSubmitCommand(p));
            RemoveItemCommand = new Command(item => ExecuteRemoveItem(item));
            IncreaseItemCountCommand = new Command(item => ExecuteIncreaseItemCount(item));
            DecreaseItemCountCommand = new Command(item => ExecuteDecreaseItemCount(item));

            // Items is filled before the CollectionChanged handler is attached, so these initial
            // adds raise neither ItemsChanged nor a recalculation; the total is computed once just
            // after.
            var dishes = DatabaseHelper.GetAllUserDishesFromShoppingCard();

            foreach (var item in dishes)
            {
                Items.Add(item);
            }

            RecalculateSummaryPrice();
            Items.CollectionChanged += OnItemsChanged;
        }

        /// <summary>
        /// ItemsChanged fires for every kind of change, but the total is recalculated here only
        /// when items were added; removals rely on the explicit RecalculateSummaryPrice calls in
        /// the remove paths.
        /// </summary>
        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ItemsChanged?.Invoke(this, null);

            if (e?.NewItems == null)
                return;

            RecalculateSummaryPrice();
        }

        private async void ExecuteGoToSubmitCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                await Shell.Current.Navigation.PushAsync(new DeliveryAndPaymentPage());
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Lowers the count by one on the bound dish and, separately, on the stored entity found
        /// for it. When the stored count falls below 1 (for example from 1 to 0), the dish is
        /// deleted from the store and from Items; otherwise the new count is saved. If no entity is
        /// found, only the bound dish changes and the total stays as it was.
        /// </summary>
        private void ExecuteDecreaseItemCount(object item)
        {
            if (item == null)
                return;

            var dish = (DishModel)item;
            dish.Count--;

            var dishEntity = DatabaseHelper.FindDish(dish);

            if (dishEntity != null)
            {
                dishEntity.Count--;

                if(dishEntity.Count < 1)
                {
                    DatabaseHelper.DeleteDishFromShoppingCard(dish);
                    Items.Remove(dish);
                    RecalculateSummaryPrice();
                }
                else
                {
                    DatabaseHelper.UpdateShoppingCardDish(dishEntity);
                    RecalculateSummaryPrice();
                }
            }
        }

        /// <summary>
        /// Raises the count on the bound dish and on its stored entity and saves it; as with
        /// decreasing, nothing is stored or recalculated when no entity is found.
        /// </summary>
        private void ExecuteIncreaseItemCount(object item)
        {
            if (item == null)
                return;

            var dish = (DishModel)item;

            dish.Count++;
            var dishEntity = DatabaseHelper.FindDish(dish);
            if (dishEntity != null)
            {
                dishEntity.Count++;
                DatabaseHelper.UpdateShoppingCardDish(dishEntity);
                RecalculateSummaryPrice();
            }
        }

        /// <summary>
        /// Items.Remove raises ItemsChanged before the store deletion, so a handler reading the
        /// store at that moment still sees the dish.
        /// </summary>
        private void ExecuteRemoveItem(object item)
        {
            if (item == null)
                return;

            var dish = (DishModel)item;

            Items.Remove(dish);
            DatabaseHelper.DeleteDishFromShoppingCard(dish);

            RecalculateSummaryPrice();
        }

        /// <summary>
        /// Sets an absolute count: 0 or less removes the dish from Items and the store, and any
        /// other value is saved. Unlike the other paths, the total is recalculated even when no
        /// stored entity is found.
        /// </summary>
        internal void ChangeItemCountValue(DishModel model, int count)
        {
            if (model == null)
                return;

            model.Count = count;

            var dishEntity = DatabaseHelper.FindDish(model);

            if (dishEntity != null)
            {
                dishEntity.Count = model.Count;

                if (dishEntity.Count < 1)
                {
                    Items.Remove(model);
                    DatabaseHelper.DeleteDishFromShoppingCard(model);
                }
                else
                {
                    DatabaseHelper.UpdateShoppingCardDish(dishEntity);
                }
            }

            RecalculateSummaryPrice();
        }

        /// <summary>
        /// Sums price times count over dishes read fresh from the store, e.g. 2 × 12.50 + 1 × 8.00
        /// = 33.00; an empty cart gives 0.
        /// </summary>
        private void RecalculateSummaryPrice()
        {
            var items = DatabaseHelper.GetAllUserDishesFromShoppingCard();
            var price = 0.0m;

            foreach (var item in items)
            {
                price += item.Price * item.Count;
            }

            SummaryPriceBrutto = price;
        }
    }
}
