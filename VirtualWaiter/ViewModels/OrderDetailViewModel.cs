/*
 * Shows one placed order. Init copies an OrderModel into the view model's own private model, which
 * the bound properties read and write. It then turns the order's dishes into DishModel lines and
 * works out the package, delivery, service and total figures from the server's string amounts,
 * parsed with the invariant culture and shown with decimal.ToString. Loyalty points, when present,
 * are taken off the shown total. GoToPaymentCommand opens an EmailSelectPopup for this order's Id,
 * and that popup's Confirmed event drives OnPopupConfirmed, which requests an online payment and
 * opens BlikPage with the returned token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Popups;
using VirtualWaiter.Views;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class OrderDetailViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// Total set in Init as price minus discount; SummaryPrice is built from it and may then be
        /// lowered by points.
        /// </summary>
        private decimal summaryValue;

        /// <summary>
        /// Private copy that Init fills field by field from the passed OrderModel; the caller's
        /// object is not kept, so later changes to it do not reach these properties.
        /// </summary>
        private readonly OrderModel model = new OrderModel();

        /// <summary>
        /// Rebuilt by Init: cleared, then one entry per order line that has a Dish; lines without a
        /// Dish are skipped.
        /// </summary>
        public ObservableCollection<DishModel> OrderedDishes { get; set; } = new ObservableCollection<DishModel>();

        public long Id
        {
            get => model.Id;
            set
            {
                model.Id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string StatusText
        {
            get => model.StatusText;
            set
            {
                model.StatusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }

        /// <summary>
        /// Set to true in Init when Points is not null.
        /// </summary>
        private bool pointsVisible;
        public bool PointsVisible
        {
            get => pointsVisible;
            set
            {                
                pointsVisible = value;
                OnPropertyChanged(nameof(PointsVisible));
            }
        }

        public string Points
        {
            get => model.Points;
            set
            {
                model.Points = value;
                OnPropertyChanged(nameof(Points));
            }
        }

        public string Name
        {
            get => model.Name;
            set
            {
                model.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string WaitTime
        {
            get => model.WaitTime;
            set
            {
                model.WaitTime = value;
                OnPropertyChanged(nameof(WaitTime));
            }
        }

        public string Date
        {
            get => model.Date;
            set
            {
                model.Date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        public bool IsPaid
        {
            get => model.IsPaid;
            set
            {
                model.IsPaid = value;
                OnPropertyChanged(nameof(IsPaid));
            }
        }

        public OrderStatus Status
        {
            get => model.Status;
            set
            {
                model.Status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public Color StatusColor
        {
            get => model.StatusColor;
            set
            {
                model.StatusColor = value;
                OnPropertyChanged(nameof(StatusColor));
            }
        }

        public bool IsAccepted
        {
            get => model.IsAccepted;
            set
            {
                model.IsAccepted = value;
                OnPropertyChanged(nameof(IsAccepted));
            }
        }

        public string PaidType
        {
            get => model.PaidType;
            set
            {
                model.PaidType = value;
                OnPropertyChanged(nameof(PaidType));
            }
        }

        public bool PayVisible
        {
            get => model.PayVisible;
            set
            {
                model.PayVisible = value;
                OnPropertyChanged(nameof(PayVisible));
            }
        }

        /// <summary>
        /// Bound under a different name than the model field it wraps: it reads and writes
        /// model.DeliveryType.
        /// </summary>
        public string DeliveryMethodName
        {
            get => model.DeliveryType;
            set
            {
                model.DeliveryType = value;
                OnPropertyChanged(nameof(DeliveryMethodName));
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

        private string deliveryCost;
        public string DeliveryCost {
            get => deliveryCost;
            set {
                deliveryCost = value;
                OnPropertyChanged ("DeliveryCost");
            }
        }
        private bool isDeliveryCostVisible;
        public bool IsDeliveryCostVisible {
            get => isDeliveryCostVisible;
            set {
                isDeliveryCostVisible = value;
                OnPropertyChanged ("IsDeliveryCostVisible");
            }
        }

        private string packageCost;
        public string PackageCost {
            get => packageCost;
            set {
                packageCost = value;
                OnPropertyChanged ("PackageCost");
            }
        }
        private bool isPackageCostVisible;
        public bool IsPackageCostVisible {
            get => isPackageCostVisible;
            set {
                isPackageCostVisible = value;
                OnPropertyChanged ("IsPackageCostVisible");
            }
        }

        private bool isServiceChargeVisible;
        public bool IsServiceChargeVisible {
            get => isServiceChargeVisible;
            set {
                isServiceChargeVisible = value;
                OnPropertyChanged ("IsServiceChargeVisible");
            }
        }

        private string serviceCharge;
        public string ServiceCharge {
            get => serviceCharge;
            set {
                serviceCharge = value;
                OnPropertyChanged ("ServiceCharge");
            }
        }

        private string tip;

        public string Tip {
            get => tip; set
            {
                tip = value;
                OnPropertyChanged(nameof(Tip));
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. An amount that fails to parse leaves its figure
        /// unchanged, while any exception in the dish loop ends in the generic error alert.
        /// </summary>
        public async void Init(OrderModel orderModel)
        {
            Id = orderModel.Id;
            WaitTime = orderModel.WaitTime;
            Date = orderModel.Date;
            IsPaid = orderModel.IsPaid;
            Status = orderModel.Status;
            StatusText = orderModel.StatusText;
            StatusColor = orderModel.StatusColor;
            IsAccepted = orderModel.IsAccepted;
            PaidType = orderModel.PaidType;
            PayVisible = orderModel.PayVisible;
            DeliveryMethodName = orderModel.DeliveryType;
            // First set to the raw server string; replaced further down by the parsed decimal text
            // when it parses.
            ServiceCharge = orderModel.ServiceCharge;
            Points = orderModel.Points;
            Tip = orderModel.Tip;            
            try
            {
                if (Points != null)
                {                    
                    PointsVisible = true;
                }
            }
            catch (Exception)
            {

            }

            StringBuilder sb = new StringBuilder();

            try
            {
                // Cleared first so that calling Init again does not append a second copy of the
                // lines.
                OrderedDishes.Clear();

                // TryParse leaves the out value at 0 on failure, so each flag, not the value,
                // decides whether a figure is used.
                bool isPrice = decimal.TryParse(orderModel.Price, NumberStyles.Any, CultureInfo.InvariantCulture, out var price);
                bool isDiscount = decimal.TryParse(orderModel.Discount, NumberStyles.Any, CultureInfo.InvariantCulture, out var discount);
                bool isDeliveryCost = decimal.TryParse(orderModel.DeliveryCost, NumberStyles.Any, CultureInfo.InvariantCulture, out var deliveryCostValue);
                bool isServiceCharge = decimal.TryParse(orderModel.ServiceCharge, NumberStyles.Any, CultureInfo.InvariantCulture, out var serviceChargeValue);
                decimal packageCostValue = 0.00m;
                foreach (Order d in orderModel.ListOfDishes)
                {
                    if (d.Dish != null)
                    {
                        bool isDishPrice = decimal.TryParse(d.Price, NumberStyles.Any, CultureInfo.InvariantCulture, out var finalPrice);
                        bool isDishDiscount = decimal.TryParse(d.Discount, NumberStyles.Any, CultureInfo.InvariantCulture, out var dishDiscount);
                        // A missing or unreadable PackagePrice leaves priceForPackage at 0, so
                        // that line adds nothing to the package cost.
                        bool isPriceForPackage = decimal.TryParse(d.PackagePrice, NumberStyles.Any, CultureInfo.InvariantCulture, out var priceForPackage);

                        decimal newPrice;
                        // Both the unit price and the line discount must parse; otherwise the
                        // thrown exception skips all remaining lines and reaches the outer catch.
                        if (isDishPrice && isDishDiscount)
                        {
                            // The discount covers the whole line, so it is spread over the units:
                            // price 12.00, discount 3.00 and quantity 3 give 11.00 per unit. A
                            // quantity of 0 throws DivideByZeroException into the outer catch.
                            newPrice = finalPrice - dishDiscount / d.Quantity;
                        }
                        else
                        {
                            throw new Exception();
                        }

                        sb.Clear();
                        string separator = ", ";
                        decimal additionsPrice = 0;
                        if (d.Additions != null && d.Additions.Count > 0)
                        {

                            // Each addition's name is lowercased and followed by the separator,
                            // and its price is summed per unit; an addition whose Price has no
                            // value throws at .Value.
                            foreach (var add in d.Additions)
                            {
                                sb.Append(add.Name.ToLower());
                                sb.Append(separator);
                                additionsPrice += add.Price.Value;
                            }
                            // Drops the final separator, so additions "Cheese" and "Bacon" give
                            // "cheese, bacon".
                            sb.Remove(sb.Length - 2, 2);
                        }

                        string additions = sb.ToString();
                        // Price is the line total with additions: 11.00 per unit, additions of
                        // 1.50 per unit and quantity 3 give 33.00 + 4.50 = 37.50.
                        OrderedDishes.Add(new DishModel
                        {
                            Id = d.Id.Value,
                            Name = d.Dish.Name,
                            Price = (newPrice * d.Quantity) + (additionsPrice * d.Quantity),
                            Count = d.Quantity,
                            AdditionsLabel = additions
                        });

                        // Running sum of package price times quantity. PackageCost and its
                        // visibility are refreshed on every dish line, so with no dish lines they
                        // keep their previous values.
                        packageCostValue += priceForPackage * d.Quantity;
                        PackageCost = packageCostValue.ToString();
                        IsPackageCostVisible = packageCostValue > 0.00m;
                    }
                }



                // The total is set only when price and discount parse. Otherwise summaryValue
                // keeps its previous value, which is 0 on first use. Delivery cost is shown but
                // not added here, so the server price must already include it.
                if (isPrice && isDiscount)
                {
                    decimal result = price - discount;
                    if (isDeliveryCost)
                    {
                        // The delivery row is shown only for a cost above zero; a parsed 0 hides
                        // it.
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
                    // The service charge row is shown only above zero, and its text is replaced by
                    // the parsed value.
                    IsServiceChargeVisible = serviceChargeValue > 0.00m;
                    ServiceCharge = serviceChargeValue.ToString();
                }

                // Written before the points step, which parses it back; ToString and that parse
                // both use the current culture, so the round trip matches.
                SummaryPrice = summaryValue.ToString();

                // Any exception in the points step is swallowed, and SummaryPrice then keeps the
                // plain total set above.
                try
                {
                    if (Points != null || !Points.Equals(""))
                    {
                        if (!Points.Equals("0") || !Points.Equals("0.0") || !Points.Equals("0.00"))
                        {
                            // Example: 250 points gives 2.50 off, rounded to 2 decimals, so a
                            // total of 40.00 shows 37.50. decimal.Parse uses the current culture,
                            // unlike the invariant parsing above.
                            decimal pts = decimal.Parse(Points);
                            pts = pts / 100;
                            pts = Math.Round(pts, 2);
                            decimal summary = decimal.Parse(SummaryPrice);
                            SummaryPrice = (summary - pts).ToString();
                        }
                    }
                }
                catch (Exception)
                {

                }


            }
            catch (Exception)
            {
                // Reached when a dish line fails; lines added before the failure stay in
                // OrderedDishes.
                await Application.Current.MainPage.DisplayAlert(
                 GetResource("error"),
                GetResource("oops"),
                GetResource("ok"));
            }

        }

        public ICommand GoToPaymentCommand { get; protected set; }

        public OrderDetailViewModel()
        {
            GoToPaymentCommand = new Command((p) => ExecuteGoToPaymentCommand(p));
        }

        /// <summary>
        /// Only opens the popup, and payment starts when the popup raises Confirmed. IsBusy is
        /// reset in finally once the push completes, so OnPopupConfirmed can later pass its own
        /// IsBusy check.
        /// </summary>
        private async void ExecuteGoToPaymentCommand(object p)
        {

            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            try
            {
                // Each press creates a new popup that carries this order's Id and subscribes
                // OnPopupConfirmed to it. The handler then reads the bill id and e-mail back from
                // the sender.
                EmailSelectPopup popup = new EmailSelectPopup() { BillId = Id };
                popup.Confirmed += OnPopupConfirmed;
                await PopupNavigation.Instance.PushAsync(popup, true);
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

        private async void OnPopupConfirmed(object sender, EventArgs e)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            try
            {
                // The sender must be the EmailSelectPopup; any other type makes this cast throw,
                // which the catch below turns into the generic alert.
                EmailSelectPopup esp = (EmailSelectPopup)sender;

                BillId bill = new BillId { Id = esp.BillId };

                // Unlike the submit screen, this request sets no Typ.
                PostPaymentRequest ppr = new PostPaymentRequest
                {
                    Bill = bill,
                    Email = esp.Email,
                };
                // A null response makes the Data check throw, which ends in the generic alert
                // rather than the payment error.
                PostPaymentResponse postPaymentResponse = await BaseViewModel.HttpConnection.PostCreatePaymentAsync(ppr);

                if (postPaymentResponse.Data != null && !String.IsNullOrEmpty(postPaymentResponse.Data.P24Token))
                {
                    // The gateway name passed to BlikPage is "tpay" for PaidType "card_tpay" and
                    // "p24" for every other value.
                    await Application.Current.MainPage.Navigation.PushAsync(new BlikPage(postPaymentResponse.Data.P24Token, PaidType == "card_tpay" ? "tpay" : "p24"));
                }
                else
                {
                    // Without a token no payment page opens, and the user stays on this page.
                    await Application.Current.MainPage.DisplayAlert(
                        GetResource("error"),
                       GetResource("paymentOnlineError"),
                       GetResource("ok"));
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
    }
}
