using Xamarin.Forms;

namespace VirtualWaiter.Models
{
    /// <summary>
    /// Sign-up form state, with the validation texts and the referrer scan state the form shows.
    /// </summary>
    public class RegistrationModel
    {
        public string Login { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string RepeatPassword { get; set; }
        public long? RefferedUserId { get; set; }
        public string PasswordValidationError { get; set; }
        public string EmailValidationError { get; set; }
        public string LoginValidationError { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public string ScanText { get; set; }
        public Color ScanStatusColor { get; set; }
        public bool IsNotScanned { get; set; }
    }
}
