// Stand-in for Android.App, Android.Content and Android.OS: activities that start one another on
// the main looper, the application context and the saved-state bundle.
using System;
using Android.Content;
using Android.OS;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content
{
    public class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// Creates the activity and runs its OnCreate on the main looper, as Android does.
        /// </summary>
        public void StartActivity(Type type)
        {
            Looper.MainLooper.Post(() =>
            {
                var activity = (Android.App.Activity)Activator.CreateInstance(type);
                Android.App.Application.Context = activity;
                activity.Create(null);
            });
        }
    }

    public class ContentResolver
    {
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public static class Application
    {
        public static Context Context { get; internal set; } = new Context();
    }
}
