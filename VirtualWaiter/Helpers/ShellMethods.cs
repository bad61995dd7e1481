/*
 * Extension helpers for Xamarin.Forms Shell navigation and dictionary lookups with a
 * caller-supplied fallback.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VirtualWaiter.Helpers
{
    public static class ShellMethods
    {
        public static Task GoToModalAsync(this Shell shell, string route)
        {
            // Routes that don't resolve to a Page do no navigation and return a completed task.
            if (Routing.GetOrCreateContent(route) is Page page)
            {
                return shell.Navigation.PushModalAsync(page);
            }

            return Task.CompletedTask;
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            if (!dictionary.TryGetValue(key, out TValue value))
                return defaultValue;
            return value;
        }
    }
}
