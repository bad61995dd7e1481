/*
 * Calls a waiter by scanning a QR code. The command asks for camera permission, opens a ZXing
 * scanner page and, when a code is read, stores its Number and Type as TableNumber and Target. A
 * table target posts a waiter notification, and a room target only shows an informational alert.
 * The command's IsBusy period ends once the scanner page is pushed, and the later scan handler
 * runs SendNotificationAsync, which takes IsBusy again.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace VirtualWaiter.ViewModels
{
    public class WaiterCallingViewModel : ShellNavigationViewModel
    {
        public WaiterCallingViewModel()
        {
            CallWaiterCommand = new Command((p) => ExecuteCallWaiterCommand(p));
        }

        private string tableNumber;
        public string TableNumber
        {
            get => this.tableNumber;
            set
            {
                this.tableNumber = value;
                OnPropertyChanged("TableNumber");
            }
        }


        private string target;
        public string Target
        {
            get => this.target;
            set
            {
                this.target = value;
                OnPropertyChanged("Target");
            }
        }

        public ICommand CallWaiterCommand { get; protected set; }

        private async void ExecuteCallWaiterCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // If permission is not granted, nothing else happens and no message is shown.
                var status = await Permissions.RequestAsync<Permissions.Camera>();
                if (status == PermissionStatus.Granted)
                {
                    ZXingScannerPage scanner = new ZXingScannerPage();
                    scanner.IsScanning = true;
                    scanner.IsAnalyzing = true;
                    scanner.Title = GetResource("scan");

                    // The scan handler is attached after the push completes, and the command's
                    // finally then clears IsBusy while the scanner is still open.
                    await Application.Current.MainPage.Navigation.PushAsync(scanner);
                    // ZXing raises this off the UI thread, once per frame that shows a code, so the
                    // first result stops the analysis and navigation and alerts go through
                    // BeginInvokeOnMainThread.
                    scanner.OnScanResult += (scan) =>
                    {
                        scanner.IsAnalyzing = false;
                        // Only when both Number and Type are non-empty are the properties
                        // replaced. Otherwise the values from an earlier scan remain and decide
                        // the branch below.
                        var result = QrCode.Read(scan.Text);
                        if (!string.IsNullOrEmpty(result.Number) && !string.IsNullOrEmpty(result.Type))
                        {
                            TableNumber = result.Number;
                            Target = result.Type;
                        }

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Shell.Current.Navigation.PopAsync(); // zamknięcie ZXingScannerPage

                            // A Target other than "table" or "room", including null after a first
                            // unreadable scan, only closes the scanner.
                            if (Target == "table")
                                await SendNotificationAsync();

                            else if (Target == "room")
                                await Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("waiterInfoForRoom"), GetResource("ok"));

                        });
                    };
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                // Closes any open popups whether the scanner push succeeded or failed.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAllAsync();

                IsBusy = false;
            }
        }

        // Wywołanie kelnera.
        private async Task SendNotificationAsync()
        {
            // This is called from the scan handler. If IsBusy is still set at that point, it
            // returns without sending and shows nothing.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // The request carries the scanned Target and TableNumber with a fixed Type of
                // "waiter". No response, or a response whose Data is null, counts as failure.
                var response = await HttpConnection.PostNotificationAsync(new PostNotificationRequest
                {
                    Target = Target,
                    Number = TableNumber,
                    Type = "waiter"
                });

                if (response?.Data != null)
                {
                    // Mini-okienko informujące o wezwaniu kelnera.
                    SnackbarPopup snackbarPopup = new SnackbarPopup
                    {
                        Duration = 3000
                    };
                    snackbarPopup.MessageLabel.Text = GetResource("waiterWasCalled");
                    // Places the 3000 ms snackbar at the bottom of the screen with a margin of 24
                    // on every side.
                    snackbarPopup.Frame.Margin = new Thickness(24);
                    snackbarPopup.Frame.VerticalOptions = LayoutOptions.End;
                    await PopupNavigation.Instance.PushAsync(snackbarPopup);
                }
                else
                    await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("waiterWasNotCalled"), GetResource("ok"));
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
