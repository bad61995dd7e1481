/*
 * Lists the phone, mail and navigation kinds, plus NONE.
 */
namespace VirtualWaiter.Helpers
{
    public enum RestaurantSwipeViewType
    {
        PHONE,
        MAIL,
        NAVIGATION,
        NONE
    }
}
