/*
 * Data holder for login input together with its per-field validation flags and error display
 * state, including forgot-password visibility.
 */
namespace VirtualWaiter.Models
{
    public class LoginModel
    {
        public string Device { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool LoginValidationError { get; set; }
        public bool PasswordValidationError { get; set; }
        public bool ForgetPasswordIsVisible { get; set; }
        public bool ErrorIsVisible { get; set; }
        public string ErrorMessage { get; set; }
    }
}
