/*
 * Declares paired calls to start or stop notifications for a user identifier.
 */
namespace VirtualWaiter.Interfaces
{
    public interface ISubscribe
    {
        void SubscribeToNotifications(string userId);

        void UnsubscribeFromNotifications(string userId);
    }
}
