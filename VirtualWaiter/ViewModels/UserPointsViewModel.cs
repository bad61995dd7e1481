/*
 * Shows the signed-in user's wallet balance and redeems voucher codes. LoadAsync reads
 * WalletBalance from the user-info API call and publishes it both as a whole number and as that
 * number divided by 100. The voucher command posts the upper-cased code and, on success, calls
 * LoadAsync again so both balances refresh. Both share the inherited IsBusy flag.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Models.SQLite;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Popups;

using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class UserPointsViewModel : ShellNavigationViewModel
    {
        public UserPointsViewModel()
        {
            GoToUseVoucherCommand = new Command((p) => ExecuteGoToUseVoucherCommand(p));
        }

        /// <summary>
        /// There is no IsBusy guard, so ExecuteGoToUseVoucherCommand can call this while already
        /// busy. Its finally then clears IsBusy before the voucher command's own finally does.
        /// Guests and a missing local user get no request.
        /// </summary>
        public async Task LoadAsync()
        {
            IsBusy = true;
            try
            {
                User user = DatabaseHelper.GetCurrentUser();
                if (user != null && !user.IsGuest)
                {
                    var response = await HttpConnection.GetUserInfoAsync(user.UserId);
                    // The value is parsed with the invariant culture and NumberStyles.Any, so "."
                    // is the decimal separator. A null or unparsable value leaves both balances
                    // unchanged.
                    if (response != null && response.UserData != null && decimal.TryParse(response.UserData.WalletBalance, NumberStyles.Any, CultureInfo.InvariantCulture, out var amount))
                    {
                        // For example, "2575.9" gives WalletBalance "2575", because the int cast
                        // drops the fraction. WalletBalanceAsCash is 25.759 rounded to 25.76,
                        // written with the current culture's separator.
                        WalletBalance = ((int)amount).ToString();
                        WalletBalanceAsCash = decimal.Round(amount / 100M, 2).ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private string walletBalance;
        public string WalletBalance
        {
            get => this.walletBalance;
            set
            {
                this.walletBalance = value;
                OnPropertyChanged("WalletBalance");
            }
        }

        private string walletBalanceAsCash;
        public string WalletBalanceAsCash
        {
            get => this.walletBalanceAsCash;
            set
            {
                this.walletBalanceAsCash = value;
                OnPropertyChanged("WalletBalanceAsCash");
            }
        }

        /// <summary>
        /// Backing store for Voucher only. The redeem command reads the code from it.
        /// </summary>
        private readonly VoucherModel model = new VoucherModel();
        public string Voucher
        {
            get => this.model.Voucher;
            set
            {
                this.model.Voucher = value;
                OnPropertyChanged("Voucher");
            }
        }

        public ICommand GoToUseVoucherCommand { get; protected set; }

        private async void ExecuteGoToUseVoucherCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // An empty code returns at once, and the return still runs finally, which clears
                // IsBusy.
                if (string.IsNullOrEmpty(Voucher))
                    return;

                // The code is upper-cased before sending, so "abc12" becomes "ABC12".
                var request = new PostVoucherRequest
                {
                    Voucher = Voucher.ToUpper()
                };

                var response = await HttpConnection.RedeemVoucherAsync(request);
                // Status 200 shows the server's Data text as the success message and reloads the
                // balances. Status 400 shows Data as the error. Any other status gets the generic
                // message.
                if (response !=null && response.Status == 200)
                {                   
                    await Application.Current.MainPage.DisplayAlert(GetResource("success"), response.Data, GetResource("ok"));
                    await LoadAsync();
                }
                else if (response.Status == 400)
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), response.Data, GetResource("ok"));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
