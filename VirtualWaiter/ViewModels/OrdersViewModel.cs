/*
 * Loads the guest's bills from HttpConnection, turns each one into an OrderModel row, and opens a
 * detail page when a row's command fires. LoadAsync clears Items and fetches every bill. It joins
 * each bill's dish names into one text and maps the bill's status to a localized label, a color
 * and an accepted flag. LoadAsync and the detail command share the base class's IsBusy flag, so
 * while one runs the other returns at once without queuing.
 */
using System;
using System.Text;
using System.Windows.Input;
using VirtualWaiter.Models;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    /// <summary>
    /// Lists the guest's past bills as OrderModel rows; IsEmpty drives the empty-list view and is
    /// set after every load, also one that threw.
    /// </summary>
    public class OrdersViewModel : ShellNavigationViewModel
    {
        #region private fields
        private bool isEmpty;
        #endregion

        #region properties
        public bool IsEmpty
        {
            get => isEmpty;
            set 
            {
                isEmpty = value;
                OnPropertyChanged("IsEmpty");
            }
        }


        public System.Windows.Input.ICommand LoadItemsCommand { get; private set; }
        public System.Windows.Input.ICommand GoToDetailCommand { get; protected set; }
        public System.Windows.Input.ICommand GoToPaymentCommand { get; protected set; }

        public System.Collections.ObjectModel.ObservableCollection<OrderModel> Items { get; set; } = new System.Collections.ObjectModel.ObservableCollection<OrderModel>();

        #endregion



        public OrdersViewModel()
        {
            // The constructor only creates the commands and loads nothing, so the view must run
            // LoadItemsCommand or call LoadAsync itself.
            LoadItemsCommand = new Command(async () => await LoadAsync());
            GoToDetailCommand = new Command<object>(p => ExecuteGoToDetailCommand(p));
        }



        /// <summary>
        /// Any argument that is not an OrderModel is ignored. IsBusy stays true until the pushed
        /// page has finished navigating in, which blocks a second push from a quick double tap.
        /// </summary>
        private async void ExecuteGoToDetailCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (p is OrderModel orderModel)
                    await Shell.Current.Navigation.PushAsync(new Views.OrderDetailPage(orderModel));
            }
            finally
            {
                IsBusy = false;
            }
        }



        public async System.Threading.Tasks.Task LoadAsync()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Items is cleared before the request, so the list is empty while waiting and
                // stays empty if the request fails.
                Items.Clear();

                Models.QuickType.GetBillCollectionResponse response = await HttpConnection.GetAllBillsCollectionAsync();
                // A null response or null Data counts as no bills: no alert is shown and IsEmpty
                // becomes true.
                if (response != null && response.Data != null)
                {
                    // One builder serves every bill and is cleared at the start of each.
                    StringBuilder orders = new StringBuilder();
                    foreach (Models.QuickType.Bill bill in response.Data)
                    {
                        orders.Clear();

                        // A bill whose Orders is null gets no row at all, not a row with an empty
                        // name.
                        if (bill.Orders != null)
                        {
                            // The separator goes before every name except the first, so dishes
                            // Soup and Tea give "Soup, Tea" with no trailing comma.
                            bool firstRun = true;
                            foreach (Models.QuickType.Order order in bill.Orders)
                            {
                                if (!firstRun)
                                    orders.Append(", ");

                                firstRun = false;
                                orders.Append(order.Dish.Name);
                            }

                            // A bill without a wait time gets an empty string rather than a
                            // placeholder time.
                            string waitTime = string.Empty;
                            if (bill.TimeWait != null)
                                waitTime = bill.TimeWait.Value.DateTime.ToString("HH:mm");

                            // One status value feeds the label, the color and IsAccepted.
                            // IsAccepted compares numeric enum values, so it depends on where each
                            // value sits in OrderStatus. In the row, cash maps to the cash
                            // resource and card, card_tpay and card_p24 all map to the card
                            // resource. Any other PaidType, including null, falls back to a fixed
                            // literal. PayVisible is true only for an unpaid bill whose PaidType
                            // is exactly card.
                            OrderStatus status = (OrderStatus)bill.Status;

                            // CreatedAt and Paid are read with .Value and a cast, so a bill
                            // missing either throws, and the catch below then ends the whole load
                            // with the rows added so far and an error alert.
                            Items.Add(new OrderModel
                            {
                                Id = (long)bill.Id,
                                Name = orders.ToString(),
                                Price = bill.Price,
                                Discount = bill.Discount,
                                DeliveryCost = bill.DeliveryCost,
                                Date = bill.CreatedAt.Value.DateTime.ToString("dd.MM.yyyy HH:mm:ss"),
                                WaitTime = waitTime,
                                IsPaid = (bool)bill.Paid,
                                Status = status,
                                StatusText = GetStatusText(status),
                                StatusColor = GetStatusColor(status),
                                IsAccepted = status >= OrderStatus.STATUS_ACCEPTED,
                                PaidType = bill.PaidType == "cash" ? GetResource("cash") : bill.PaidType == "card" || bill.PaidType == "card_tpay" ? GetResource("card") : bill.PaidType == "card_p24" ? GetResource("card") : "Rachunek hotelowy",
                                PayVisible = bill.Paid == false && bill.PaidType == "card",
                                ListOfDishes = bill.Orders,
                                DeliveryType = bill.DeliveryType,
                                Tip = bill.Tip,
                                Points = bill.Points,
                            });
                        }
                    }
                }

                IsEmpty = Items.Count < 1;
            }
            catch (Exception)
            {
                // IsEmpty is recomputed here too, so a list that failed partway is not shown as
                // empty.
                IsEmpty = Items.Count < 1;
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                // DisplayAlert is awaited, so this runs only after the alert is dismissed, and the
                // detail command stays blocked while the alert is open.
                IsBusy = false;
            }
        }

        /// <summary>
        /// A status outside the five cases yields an empty string.
        /// </summary>
        private string GetStatusText(OrderStatus status)
        {
            string result = string.Empty;

            switch(status)
            {
                case OrderStatus.STATUS_NEW:
                    result = GetResource("statusNew");
                    break;
                case OrderStatus.STATUS_ACCEPTED:
                    result = GetResource("statusAccepted");
                    break;
                case OrderStatus.STATUS_READY:
                    result = GetResource("statusReady");
                    break;
                case OrderStatus.STATUS_RELEASED:
                    result = GetResource("statusReleased");
                    break;
                case OrderStatus.STATUS_CANCELED:
                    result = GetResource("statusCanceled");
                    break;
            }

            return result;
        }

        private Color GetStatusColor(OrderStatus status)
        {
            // A status outside the five cases keeps Color.Default. ACCEPTED and READY share the
            // app-wide SuccessColor resource, and the cast throws if that key is missing or holds
            // another type.
            Color result = Color.Default;
            switch (status)
            {
                case OrderStatus.STATUS_NEW:
                    result = Color.Orange;
                    break;
                case OrderStatus.STATUS_ACCEPTED:
                    result = (Color)Application.Current.Resources["SuccessColor"];
                    break;
                case OrderStatus.STATUS_READY:
                    result = (Color)Application.Current.Resources["SuccessColor"];
                    break;
                case OrderStatus.STATUS_RELEASED:
                    result = Color.Black;
                    break;
                case OrderStatus.STATUS_CANCELED:
                    result = Color.Gray;
                    break;
            }

            return result;
        }
    }
}
