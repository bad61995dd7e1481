namespace VirtualWaiter.Models
{
    /// <summary>
    /// Account data as shown on the account screen; CzyAktywne is 0 for an account not yet
    /// verified.
    /// </summary>
    public class UserModel
    {
        public long UserId { get; set; }
        public string Login { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public long CzyAktywne { get; set; }
    }
}
