/*
 * Supplies ISubscribe through the dependency service and uses the user id directly as a Firebase
 * Cloud Messaging topic name. Subscribing makes the device receive messages sent to that topic,
 * and unsubscribing stops them.
 */
using Firebase.Messaging;
using VirtualWaiter.Droid.Implementations;
using VirtualWaiter.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(Subscribe_Android))]
namespace VirtualWaiter.Droid.Implementations
{
    public class Subscribe_Android : ISubscribe
    {
        public void SubscribeToNotifications(string userId)
        {
            FirebaseMessaging.Instance.SubscribeToTopic(userId);
        }

        public void UnsubscribeFromNotifications(string userId)
        {
            FirebaseMessaging.Instance.UnsubscribeFromTopic(userId);
        }
    }
}
