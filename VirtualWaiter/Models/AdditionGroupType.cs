namespace VirtualWaiter.Models
{
    /// <summary>
    /// Kind of an addition group: one position to choose, or any number of additions to tick.
    /// </summary>
    public enum AdditionGroupType
    {
        Configuration = 0,
        Selection = 1
    }
}
