namespace VirtualWaiter.Models
{
    /// <summary>
    /// Bill status as the server numbers it, from 0; the order matters, since a status at or past
    /// STATUS_ACCEPTED counts as accepted.
    /// </summary>
    public enum OrderStatus
    {
        STATUS_NEW,
        STATUS_ACCEPTED,
        STATUS_READY,
        STATUS_RELEASED,
        STATUS_CANCELED
    }
}
