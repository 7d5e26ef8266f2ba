// Stand-in for Mono.Android's Android.App: activities (content view, layout inflater) and the application context.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        ViewGroup window;

        /// <summary>The window's root view (Android's DecorView): it holds the content view.</summary>
        public ViewGroup Window => window ??= new ViewGroup(this);

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void SetContentView(View view)
        {
            Window.RemoveAllViews();
            Window.AddView(view);
        }

        public View FindViewById(int id) => Window.FindViewById(id);
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }
}
