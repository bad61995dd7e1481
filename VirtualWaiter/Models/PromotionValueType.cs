namespace VirtualWaiter.Models
{
    /// <summary>
    /// How a promotion's Value is applied to the bundle price.
    /// </summary>
    public enum PromotionValueType
    {
        // Numbered from 1, as the server sends them: 0 means no value type, and the old price of
        // such a bundle then stays 0.
        PERCENTAGE = 1,
        AMOUNT = 2
    }
}
