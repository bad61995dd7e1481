// Stand-in for the Xamarin.Essentials package: the version of the running app.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

        /// <summary>
        /// Nothing to record: only the current version is asked for.
        /// </summary>
        public static void Track()
        {
        }
    }
}
