namespace VirtualWaiter.Models
{
    /// <summary>
    /// Promotion type as the server numbers it; the bundle list is asked for with type=3.
    /// </summary>
    public enum PromotionTypes
    {
        BUNDLE = 3
    }
}
