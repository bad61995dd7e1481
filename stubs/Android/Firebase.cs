// Stand-in for Xamarin.Firebase.Messaging: the topics this device is subscribed to, printed as
// they change.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        readonly HashSet<string> topics = new HashSet<string>();

        /// <summary>
        /// Firebase sends subscriptions to its servers; this stub only records the topic in memory.
        /// </summary>
        public Task SubscribeToTopic(string topic)
        {
            lock (topics)
                topics.Add(topic);
            Console.WriteLine("push: subscribed to topic " + topic);
            return Task.CompletedTask;
        }

        public Task UnsubscribeFromTopic(string topic)
        {
            lock (topics)
                topics.Remove(topic);
            Console.WriteLine("push: unsubscribed from topic " + topic);
            return Task.CompletedTask;
        }
    }
}
