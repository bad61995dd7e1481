namespace VirtualWaiter.Models
{
    /// <summary>
    /// Password reset form state.
    /// </summary>
    public class ResetPasswordModel
    {
        public string Email { get; set; }
        public string EmailValidationError { get; set; }
    }
}
