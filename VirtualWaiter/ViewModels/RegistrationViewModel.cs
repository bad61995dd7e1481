/*
 * Backs a user sign-up screen whose bound properties forward to a private RegistrationModel and
 * raise change notifications, so the model holds all form state except Id and the scanner page.
 * ExecuteRegisterCommand checks the email, the login and the password in that order and stops at
 * the first failure with one message. Only when every check passes does it post a
 * PostCreateUserRequest. A response with data and no details swaps this page for
 * SMSVerificationPage with the new user's id. The scan command asks for camera permission and
 * opens a ZXingScannerPage whose handler turns the first scanned code that carries an Id into
 * RefferedUserId. Auth and AuthAgain pass their arguments straight to HttpConnection for the SMS
 * step.
 */
using System;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Models.QuickType;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace VirtualWaiter.ViewModels
{
    public class RegistrationViewModel : ShellNavigationViewModel
    {
        /// <summary>
        /// Id is stored here rather than in the model and is set by the SMS verification page.
        /// </summary>
        private int id;
        /// <summary>
        /// Assigned only when camera permission was granted and the scanner page has been pushed;
        /// ScanPage_OnScanResult reads it to stop analysis.
        /// </summary>
        private ZXingScannerPage scanPage;
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Login
        {
            get
            {
                return model.Login;
            }
            set
            {
                model.Login = value;
                OnPropertyChanged(nameof(Login));
            }
        }

        public string Phone
        {
            get
            {
                return model.Phone;
            }
            set
            {
                model.Phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }

        public string Email
        {
            get
            {
                return model.Email;
            }
            set
            {
                model.Email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Password
        {
            get
            {
                return model.Password;
            }
            set
            {
                model.Password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// Null means no recommending user; it is sent as-is in PostCreateUserRequest, so it stays
        /// null unless a scanned code supplied an Id.
        /// </summary>
        public long? RefferedUserId
        {
            get
            {
                return model.RefferedUserId;
            }
            set
            {
                model.RefferedUserId = value;
                OnPropertyChanged(nameof(RefferedUserId));
            }
        }

        public Color ScanStatusColor
        {
            get
            {
                return model.ScanStatusColor;
            }
            set
            {
                model.ScanStatusColor = value;
                OnPropertyChanged(nameof(ScanStatusColor));
            }
        }

        /// <summary>
        /// Starts true in Init, turns false after a valid scan, and is set back to true after a
        /// successful registration.
        /// </summary>
        public bool IsNotScanned
        {
            get
            {
                return model.IsNotScanned;
            }
            set
            {
                model.IsNotScanned = value;
                OnPropertyChanged(nameof(IsNotScanned));
            }
        }

        /// <summary>
        /// Only compared with Password by exact string equality before sending; it is never put in
        /// the request.
        /// </summary>
        public string RepeatPassword
        {
            get
            {
                return model.RepeatPassword;
            }
            set
            {
                model.RepeatPassword = value;
                OnPropertyChanged(nameof(RepeatPassword));
            }
        }

        /// <summary>
        /// Shared by the length check and the mismatch check, so at most one password message shows
        /// at a time.
        /// </summary>
        public string PasswordValidationError
        {
            get
            {
                return model.PasswordValidationError;
            }
            set
            {
                model.PasswordValidationError = value;
                OnPropertyChanged(nameof(PasswordValidationError));
            }
        }

        public string EmailValidationError
        {
            get
            {
                return model.EmailValidationError;
            }
            set
            {
                model.EmailValidationError = value;
                OnPropertyChanged(nameof(EmailValidationError));
            }
        }

        public string LoginValidationError
        {
            get
            {
                return model.LoginValidationError;
            }
            set
            {
                model.LoginValidationError = value;
                OnPropertyChanged(nameof(LoginValidationError));
            }
        }

        /// <summary>
        /// Flags a failure reported by the server, with its text in ErrorMessage; the field checks
        /// use their own validation strings instead.
        /// </summary>
        public bool Error
        {
            get
            {
                return model.Error;
            }
            set
            {
                model.Error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        public string ErrorMessage
        {
            get
            {
                return model.ErrorMessage;
            }
            set
            {
                model.ErrorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public string ScanText
        {
            get
            {
                return model.ScanText;
            }
            set
            {
                model.ScanText = value;
                OnPropertyChanged(nameof(ScanText));
            }
        }

        /// <summary>
        /// Created once per view model, so the form values persist between attempts unless
        /// something resets them.
        /// </summary>
        private readonly RegistrationModel model = new RegistrationModel();
        public ICommand RegisterCommand { get; protected set; }
        public ICommand ScanQRCodeRecommendingPerson { get; protected set; }

        /// <summary>
        /// Neither command uses its parameter; Init then puts the scan label and colour into their
        /// not-scanned state.
        /// </summary>
        public RegistrationViewModel()
        {
            RegisterCommand = new Command((p) => ExecuteRegisterCommand(p));
            ScanQRCodeRecommendingPerson = new Command((p) => ExecuteScanQRCodeRecommendingPerson(p));
            Init();
        }

        /// <summary>
        /// Sets the same start state that a successful registration restores, but also clears
        /// RefferedUserId; the PrimaryColor key must exist in the application resources, or the
        /// dictionary lookup throws.
        /// </summary>
        private void Init()
        {
            IsNotScanned = true;
            RefferedUserId = null;
            ScanText = GetResource("someoneRecommendedApp");
            ScanStatusColor = (Color)Application.Current.Resources["PrimaryColor"];
        }

        /// <summary>
        /// Returns the HttpConnection result unchanged; any exception from the call reaches the
        /// caller because nothing here catches it.
        /// </summary>
        public async System.Threading.Tasks.Task<ResponseSmsVerificationModel> Auth(int id, string authCode)
        {
            return await HttpConnection.PostSMSAuthAsync(id, authCode);
        }

        /// <summary>
        /// Same pass-through as Auth, but it sends only the id and no code.
        /// </summary>
        public async System.Threading.Tasks.Task<ResponseSmsVerificationModel> AuthAgain(int id)
        {
            return await HttpConnection.PostSMSAuthAgainAsync(id);
        }

        private async void ExecuteScanQRCodeRecommendingPerson(object p)
        {
            // A second tap while a scan is being set up returns at once; finally clears the flag
            // however the attempt ends.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // If permission is not granted, nothing is shown and the method just clears
                // IsBusy.
                var status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();

                if (status == Xamarin.Essentials.PermissionStatus.Granted)
                {
                    // Both flags start true so frames are decoded as soon as the page appears.
                    var scanner = new ZXingScannerPage();
                    scanner.IsScanning = true;
                    scanner.IsAnalyzing = true;
                    scanner.Title = GetResource("scan");
                    await Application.Current.MainPage.Navigation.PushAsync(scanner);
                    // The handler reads scanPage, which is assigned on the next line.
                    scanner.OnScanResult += ScanPage_OnScanResult;
                    scanPage = scanner;
                }


            }
            catch (Exception)
            {
                // Any failure in the permission request or navigation shows a generic alert, so
                // the exception does not leave this async void method.
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs on the scanner's callback thread, once per frame that shows a code; the bound
        /// properties are set on the UI thread.
        /// </summary>
        private void ScanPage_OnScanResult(ZXing.Result scan)
        {
            // The scanned text must be JSON for UserQrCodeModel.
            UserQrCodeModel qrCode;
            try
            {
                qrCode = UserQrCodeModel.FromJson(scan.Text);
            }
            catch (Exception)
            {
                // Not JSON: like a code without an Id, it leaves the scanner open.
                return;
            }
            if (qrCode.Id.HasValue)
            {
                // The first valid code stops the analysis, so later frames add no more pops.
                scanPage.IsAnalyzing = false;
            }
            else
            {
                return;
            }

            // Bound properties and navigation are changed on the UI thread, and the page popped
            // here is the scanner. Then the label and colour switch to the scanned state; for
            // example, a code whose parsed Id is 42 sets RefferedUserId to 42 and IsNotScanned to
            // false.
            Device.BeginInvokeOnMainThread(async () =>
            {
                RefferedUserId = qrCode.Id.Value;
                IsNotScanned = false;
                await Shell.Current.Navigation.PopAsync();
                ScanText = GetResource("codeQrScanned");
                ScanStatusColor = (Color)Application.Current.Resources["SuccessColor"];
            });
        }

        private async void ExecuteRegisterCommand(object p)
        {
            // Same IsBusy guard as the scan command, so a double tap cannot send two create
            // requests.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Clears every message from the previous attempt before the checks run, so only
                // the current failure is visible.
                Error = false;
                PasswordValidationError = string.Empty;
                EmailValidationError = string.Empty;
                LoginValidationError = string.Empty;

                // The first failed check sets its one message and returns; finally still clears
                // IsBusy.
                if (!RegexHelper.ValidEmailAddress(Email))
                {
                    EmailValidationError = GetResource("invalidEmail");
                    return;
                }

                if (string.IsNullOrEmpty(Login))
                {
                    LoginValidationError = GetResource("loginToShort");
                    return;
                }

                // The length counts UTF-16 chars: "abc12" (5) fails and "abc123" (6) passes, and a
                // null password also fails.
                if ((Password == null || Password.Length < 6))
                {
                    PasswordValidationError = GetResource("passwordToShort");
                    return;
                }

                // Password is non-null here, so a null RepeatPassword never matches it.
                if(Password != RepeatPassword)
                {
                    PasswordValidationError = GetResource("passwordsAreDifferent");
                    return;
                }

                var request = new PostCreateUserRequest
                {
                    Email = Email,
                    Login = Login,
                    Password = Password,
                    RefferedUserId = RefferedUserId,
                    Phone = Phone
                };

                var response = await HttpConnection.PostCreateUserAsync(request);

                // A null response, or one with neither Data nor Details, gets the generic message.
                // Otherwise any Details text means a refusal and is shown as-is. Only Data with
                // empty Details goes on to verification.
                if (response == null || (response.Data == null && string.IsNullOrEmpty(response.Details)))
                {
                    Error = true;
                    ErrorMessage = GetResource("oops");
                    return;
                }

                if (!string.IsNullOrEmpty(response.Details))
                {
                    Error = true;
                    ErrorMessage = response.Details;
                    return;
                }

                // The form is popped first, so the verification page takes its place on the
                // navigation stack; Data.Id is cast to int for the page constructor.
                await Shell.Current.Navigation.PopAsync();
                await Shell.Current.Navigation.PushAsync(new Views.SMSVerificationPage((int)response.Data.Id));
                // Resets only the scan label, colour and flag for the next use; the form fields
                // and RefferedUserId keep their values.
                IsNotScanned = true;
                ScanText = GetResource("someoneRecommendedApp");
                ScanStatusColor = (Color)Application.Current.Resources["PrimaryColor"];
            }
            catch (Exception)
            {
                // Exceptions from the create request or the navigation end here with a generic
                // alert.
                await Application.Current.MainPage.DisplayAlert(GetResource("error"), GetResource("oops"), GetResource("ok"));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
