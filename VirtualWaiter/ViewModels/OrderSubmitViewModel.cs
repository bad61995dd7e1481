/*
 * Drives the order confirmation screen for a bill. Init stores the BillData, and LoadAsync turns
 * its orders into DishModel lines and fills the delivery, payment, package, service and total
 * figures, all parsed with the invariant culture. The total is kept in summaryValue and the money
 * value of the user's points in parsedAvailablePointsValue, and toggling IsUsePointsChecked
 * recomputes SummaryPrice from these two. ConfirmBillCommand checks the regulations box and the
 * bill Id, then confirms the bill on the server with either all available points or none and
 * clears the local cart. It then either starts an online card payment in BlikPage or reports the
 * order as created and returns to the root page. Init must run before LoadAsync and before the
 * command, and IsBusy keeps loading and confirming from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Views;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class OrderSubmitViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// Total as price minus discount, set by LoadAsync; RecalculateSummaryPrice subtracts the
        /// points value from it.
        /// </summary>
        private decimal summaryValue;
        /// <summary>
        /// Money value of the points as sent in the bill, not computed from the point count; 0 when
        /// AvailablePointsValue is missing or does not parse.
        /// </summary>
        private decimal parsedAvailablePointsValue;
        private bool isFirstLoad;
        private string deliveryMethodName;
        public string DeliveryMethodName
        {
            get => deliveryMethodName;
            set
            {
                deliveryMethodName = value;
                OnPropertyChanged(nameof(DeliveryMethodName));
            }
        }

        private string paymentMethodName;
        public string PaymentMethodName
        {
            get => paymentMethodName;
            set
            {
                paymentMethodName = value;
                OnPropertyChanged(nameof(PaymentMethodName));
            }
        }

        private string summaryPrice;
        public string SummaryPrice
        {
            get => summaryPrice;
            set
            {
                summaryPrice = value;
                OnPropertyChanged(nameof(SummaryPrice));
            }
        }

        private bool isRegulatesChecked;
        public bool IsRegulatesChecked
        {
            get => isRegulatesChecked;
            set
            {
                isRegulatesChecked = value;
                OnPropertyChanged(nameof(IsRegulatesChecked));
            }
        }

        private string deliveryCost;
        public string DeliveryCost
        {
            get => deliveryCost;
            set
            {
                deliveryCost = value;
                OnPropertyChanged(nameof(DeliveryCost));
            }
        }

        private bool isDeliveryCostVisible;
        public bool IsDeliveryCostVisible
        {
            get => isDeliveryCostVisible;
            set
            {
                isDeliveryCostVisible = value;
                OnPropertyChanged(nameof(IsDeliveryCostVisible));
            }
        }

        private string packageCost;
        public string PackageCost
        {
            get => packageCost;
            set
            {
                packageCost = value;
                OnPropertyChanged(nameof(PackageCost));
            }
        }

        private bool isPackageCostVisible;
        public bool IsPackageCostVisible
        {
            get => isPackageCostVisible;
            set
            {
                isPackageCostVisible = value;
                OnPropertyChanged(nameof(IsPackageCostVisible));
            }
        }

        private bool isServiceChargeVisible;
        public bool IsServiceChargeVisible
        {
            get => isServiceChargeVisible;
            set
            {
                isServiceChargeVisible = value;
                OnPropertyChanged(nameof(IsServiceChargeVisible));
            }
        }

        private string serviceCharge;
        public string ServiceCharge
        {
            get => serviceCharge;
            set
            {
                serviceCharge = value;
                OnPropertyChanged(nameof(ServiceCharge));
            }
        }

        private string availablePointsValue;
        public string AvailablePointsValue
        {
            get => availablePointsValue;
            set
            {
                availablePointsValue = value;
                OnPropertyChanged(nameof(AvailablePointsValue));
            }
        }

        private int availablePoints;
        public int AvailablePoints
        {
            get => availablePoints;
            set
            {
                availablePoints = value;
                OnPropertyChanged(nameof(AvailablePoints));
            }
        }

        private string usePointsText;
        public string UsePointsText
        {
            get => usePointsText;
            set
            {
                usePointsText = value;
                OnPropertyChanged(nameof(UsePointsText));
            }
        }

        private bool isUsePointsChecked;
        public bool IsUsePointsChecked
        {
            get => isUsePointsChecked;
            set
            {
                isUsePointsChecked = value;
                OnPropertyChanged(nameof(IsUsePointsChecked));
                // Every assignment, even of the same value, recalculates SummaryPrice from
                // summaryValue.
                RecalculateSummaryPrice();

            }
        }

        private bool isUsePointsVisible;
        public bool IsUsePointsVisible
        {
            get => isUsePointsVisible;
            set
            {
                isUsePointsVisible = value;
                OnPropertyChanged(nameof(IsUsePointsVisible));
            }
        }

        public ICommand ConfirmBillCommand { get; protected set; }

        /// <summary>
        /// Set only by Init. While it is null LoadAsync only clears Dishes, and Validate and the
        /// confirm command need it to be set.
        /// </summary>
        private BillData _billdata;

        public ObservableCollection<DishModel> Dishes { get; set; } = new ObservableCollection<DishModel>();

        /// <summary>
        /// The lambda discards the Task returned by ExecuteConfirmBillCommand, which handles its
        /// own errors in its try/catch.
        /// </summary>
        public OrderSubmitViewModel()
        {
            ConfirmBillCommand = new Command((p) => ExecuteConfirmBillCommand(p));
        }

        /// <summary>
        /// Only stores the reference; nothing is computed until LoadAsync runs.
        /// </summary>
        internal void Init(BillData billData)
        {
            _billdata = billData;
        }

        public bool IsFirstLoad
        {
            get => isFirstLoad;
            set
            {
                isFirstLoad = value;
                OnPropertyChanged(nameof(IsFirstLoad));
            }
        }

        /// <summary>
        /// Returns at once while another load or confirm is running; the skipped load is not
        /// queued.
        /// </summary>
        public async Task LoadAsync()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            StringBuilder sb = new StringBuilder();

            try
            {
                // Cleared before the null check, so a missing bill leaves an empty list and the
                // other figures unchanged.
                Dishes.Clear();
                if (_billdata != null && _billdata.Orders != null)
                {

                    DeliveryMethodName = _billdata.DeliveryTypeName;
                    PaymentMethodName = _billdata.PaidTypeName;

                    bool isPrice = decimal.TryParse(_billdata.Price, NumberStyles.Any, CultureInfo.InvariantCulture, out var price);
                    bool isDiscount = decimal.TryParse(_billdata.Discount, NumberStyles.Any, CultureInfo.InvariantCulture, out var discount);
                    bool isDeliveryCost = decimal.TryParse(_billdata.DeliveryCost, NumberStyles.Any, CultureInfo.InvariantCulture, out var deliveryCostValue);
                    bool isServiceCharge = decimal.TryParse(_billdata.ServiceCharge, NumberStyles.Any, CultureInfo.InvariantCulture, out var serviceChargeValue);

                    // Parsed straight into the field, which TryParse sets to 0 on failure.
                    decimal.TryParse(_billdata.AvailablePointsValue, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedAvailablePointsValue);
                    AvailablePoints = _billdata.AvailablePoints ?? 0;
                    // Built from two localized strings, with the point count placed between them
                    // in parentheses.
                    UsePointsText = $"{GetResource("useAvailablePoints")} ({AvailablePoints} {GetResource("points")})";
                    // The option is offered only for 2 or more points; 0, 1 or a missing count
                    // hide it.
                    IsUsePointsVisible = AvailablePoints > 1;
                    AvailablePointsValue = _billdata.AvailablePointsValue;

                    decimal pkgCost = 0.00m;

                    foreach (Order o in _billdata.Orders)
                    {
                        if (o.Dish != null)
                        {
                            bool isDishPrice = decimal.TryParse(o.Price, NumberStyles.Any, CultureInfo.InvariantCulture, out var finalPrice);
                            bool isDishDiscount = decimal.TryParse(o.Discount, NumberStyles.Any, CultureInfo.InvariantCulture, out var dishDiscount);
                            bool isPriceForPackage = decimal.TryParse(o.PackagePrice, NumberStyles.Any, CultureInfo.InvariantCulture, out var priceForPackage);
                            decimal newPrice;
                            // A line whose price or discount does not parse aborts the whole load
                            // into the generic alert.
                            if (isDishPrice && isDishDiscount)
                            {
                                // Line discount spread over the units: 12.00 less 3.00 over 3
                                // units gives 11.00 each. A quantity of 0 throws
                                // DivideByZeroException into the catch below.
                                newPrice = finalPrice - dishDiscount / o.Quantity;
                            }
                            else
                            {
                                throw new Exception();
                            }
                            sb.Clear();
                            string separator = ", ";
                            decimal additionsPrice = 0;
                            if (o.Additions != null && o.Additions.Count > 0)
                            {

                                foreach (var add in o.Additions)
                                {
                                    // Names are lowercased and summed prices are per unit; an
                                    // addition whose Price has no value throws at .Value.
                                    sb.Append(add.Name.ToLower());
                                    sb.Append(separator);
                                    additionsPrice += add.Price.Value;
                                }
                                // Removes the trailing separator left by the loop.
                                sb.Remove(sb.Length - 2, 2);
                            }

                            string additions = sb.ToString();
                            // Package price per unit times quantity; a PackagePrice that does not
                            // parse counts as 0.
                            pkgCost += priceForPackage * o.Quantity;

                            // Price is the line total including additions, for example (11.00 × 3)
                            // + (1.50 × 3) = 37.50.
                            Dishes.Add(new DishModel
                            {
                                Id = o.Id.Value,
                                Name = o.Dish.Name,
                                Price = (newPrice * o.Quantity) + (additionsPrice * o.Quantity),
                                Count = o.Quantity,
                                AdditionsLabel = additions
                            });

                        }
                    }


                    // Set once after the loop, so an order with no dish lines shows 0 and hides
                    // the row.
                    PackageCost = pkgCost.ToString();
                    IsPackageCostVisible = pkgCost > 0.00m;

                    // The total is set only when price and discount parse. Delivery cost is
                    // displayed but not added, so the price must already include it.
                    if (isPrice && isDiscount)
                    {
                        decimal result = price - discount;
                        if (isDeliveryCost)
                        {
                            IsDeliveryCostVisible = deliveryCostValue > 0.00m;
                            DeliveryCost = deliveryCostValue.ToString();
                            summaryValue = result;
                        }
                        else
                        {
                            summaryValue = result;
                        }
                    }

                    if (isServiceCharge)
                    {
                        IsServiceChargeVisible = serviceChargeValue > 0.00m;
                        ServiceCharge = serviceChargeValue.ToString();
                    }

                    // Points are not applied here. If IsUsePointsChecked is already true,
                    // SummaryPrice shows the total without points until the box is toggled.
                    SummaryPrice = summaryValue.ToString();
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(
                 GetResource("error"),
                GetResource("oops"),
                GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validates, confirms the bill on the server, clears the local cart, then branches on the
        /// confirmed paid type. Any exception, including one from the payment step, ends in the
        /// generic alert, and IsBusy is cleared in finally.
        /// </summary>
        private async Task ExecuteConfirmBillCommand(object p)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                if (await Validate())
                {
                    // Points are all or nothing: the full AvailablePoints count is sent when the
                    // box is ticked, otherwise 0.
                    int pointsToUse = IsUsePointsChecked ? AvailablePoints : 0;
                    // Validate has already rejected a null Id, so this cast of the nullable Id
                    // does not throw here.
                    BillResponse billResponse = await HttpConnection.ConfirmBillAsync((long)_billdata.Id, pointsToUse);
                    if (billResponse != null && billResponse.Data != null)
                    {
                        // The cart is emptied as soon as the server returns data, before any
                        // payment step, so a failed payment still leaves it empty.
                        DatabaseHelper.DeleteAllUserDishesFromShoppingCard();
                        // "card_p24" and "card_tpay" start an online payment with the matching
                        // gateway name. Any other paid type only shows the order-created message
                        // and returns to the root page.
                        switch (billResponse.Data.PaidType)
                        {
                            case "card_p24":
                                await CreateAndSendPayment(billResponse.Data.Id.Value, _billdata.Email, "p24");
                                break;
                            case "card_tpay":
                                await CreateAndSendPayment(billResponse.Data.Id.Value, _billdata.Email, "tpay");
                                break;

                            default:
                                AppShell shell = (AppShell)AppShell.Current;
                                await shell.DisplayAlert(
                                    GetResource("information"),
                                    GetResource("orderCreated"),
                                    GetResource("ok"));
                                await shell.Navigation.PopToRootAsync();
                                break;
                        }
                    }
                    else
                    {
                        // A server error message is shown as returned; without one, the generic
                        // text is used.
                        if(billResponse != null && billResponse.Error != null)
                        {
                            await Application.Current.MainPage.DisplayAlert(
                                 GetResource("error"),
                                 billResponse.Error,
                                 GetResource("ok"));
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert(
                            GetResource("error"),
                            GetResource("oops"),
                            GetResource("ok"));
                        }
                    }
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(
                  GetResource("error"),
                 GetResource("oops"),
                 GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks in order and stops at the first failure after showing its alert: first the
        /// regulations box, then a bill Id.
        /// </summary>
        private async Task<bool> Validate()
        {
            if (!IsRegulatesChecked)
            {
                await Application.Current.MainPage.DisplayAlert(
                  GetResource("alert"),
                 GetResource("regulatesRequired"),
                 GetResource("ok"));

                return false;
            }

            if (_billdata.Id == null)
            {
                await Application.Current.MainPage.DisplayAlert(
                GetResource("error"),
               GetResource("oops"),
               GetResource("ok"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The same gateway name goes into the request's Typ and to BlikPage. Without a token the
        /// user is alerted and sent back to the root page. A null response makes the Data check
        /// throw into the caller's catch.
        /// </summary>
        private async Task CreateAndSendPayment(long id, string email, String type)
        {
            BillId bill = new BillId { Id = id };

            PostPaymentRequest ppr = new PostPaymentRequest
            {
                Bill = bill,
                Email = email,
                Typ = type

            };

            PostPaymentResponse postPaymentResponse = await BaseViewModel.HttpConnection.PostCreatePaymentAsync(ppr);

            if (postPaymentResponse.Data != null && !String.IsNullOrEmpty(postPaymentResponse.Data.P24Token))
            {
                await Shell.Current.Navigation.PushAsync(new BlikPage(postPaymentResponse.Data.P24Token, type));
            }
            else
            {
                await Shell.Current.DisplayAlert(
                    GetResource("error"),
                   GetResource("paymentOnlineError"),
                   GetResource("ok"));
                await Shell.Current.Navigation.PopToRootAsync();
            }
        }

        private void RecalculateSummaryPrice()
        {
            // Example: summaryValue 40.00 and parsedAvailablePointsValue 2.50 give "37.50" when
            // ticked and "40.00" when not. Before LoadAsync sets them, both fields are 0.
            SummaryPrice = (IsUsePointsChecked ? summaryValue - parsedAvailablePointsValue : summaryValue).ToString();
        }
    }
}
