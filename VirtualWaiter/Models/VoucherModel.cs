namespace VirtualWaiter.Models
{
    /// <summary>
    /// The voucher code typed by the user.
    /// </summary>
    public class VoucherModel
    {
        public string Voucher { get; set; }
    }
}
