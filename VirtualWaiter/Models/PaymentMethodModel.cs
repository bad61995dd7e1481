namespace VirtualWaiter.Models
{
    /// <summary>
    /// A payment option shown by name, with its type kept as text, e.g. "cash" or "card_p24".
    /// </summary>
    public class PaymentMethodModel
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
