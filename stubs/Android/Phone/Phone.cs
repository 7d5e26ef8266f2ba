// The stand-in phone: boots the app's launcher activity and lets a person or a test see and use its screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text;
using Acr.UserDialogs;
using Android.App;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AToolbar = AndroidX.AppCompat.Widget.Toolbar;
using Application = Xamarin.Forms.Application;

namespace StandIn
{
    public sealed partial class Phone : IDisposable
    {
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly Dictionary<Element, IVisualElementRenderer> renderers = new Dictionary<Element, IVisualElementRenderer>();
        List<Page> shownPages = new List<Page>();
        List<ToolbarItem> menuItems = new List<ToolbarItem>();
        Page menuPage;
        Activity activity;

        static readonly PropertyInfo platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        Application App => Application.Current;

        /// <summary>Boots the activity marked MainLauncher in the app's assemblies, keeping its storage in the given folder.</summary>
        public static Phone Start(string storageFolder)
        {
            Directory.CreateDirectory(storageFolder);
            var phone = new Phone();
            MainThread.Errors.Clear();
            lock (PhoneState.Notes) PhoneState.Notes.Clear();
            PhoneState.Gps = null;
            MainThread.Start(phone.Refresh);
            phone.Run(() =>
            {
                Xamarin.Forms.Forms.StorageFolder = storageFolder;
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync(false);
                UserDialogs.Instance.HideLoading();
                MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, alert) => phone.alerts.Add(alert));
                phone.activity = (Activity)Activator.CreateInstance(FindLauncher());
                // OnCreate gets a null bundle, as on a fresh launch with no saved state.
                typeof(Activity).GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Invoke(phone.activity, new object[] { null });
                phone.App.PropertyChanged += (s, e) =>
                {
                    // A new main page gets a new window: the modal pages of the old one are gone.
                    if (e.PropertyName == nameof(Application.MainPage))
                        while (phone.App.MainPage.Navigation.ModalStack.Count > 0)
                            phone.App.MainPage.Navigation.PopModalAsync(false);
                };
            });
            return phone;
        }

        static Type FindLauncher()
        {
            var ours = typeof(Phone).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                using (var pe = new PEReader(File.OpenRead(file)))
                {
                    if (!pe.HasMetadata) continue;
                    var md = pe.GetMetadataReader();
                    if (!md.IsAssembly || !md.AssemblyReferences.Any(r => md.GetString(md.GetAssemblyReference(r).Name) == ours)) continue;
                }
                var type = Assembly.LoadFrom(file).GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (type != null) return type;
            }
            throw new InvalidOperationException("No activity is marked MainLauncher");
        }

        public void Run(Action action) => Run<object>(() => { action(); return null; });

        /// <summary>Runs on the main thread, then waits until the app is idle.</summary>
        public T Run<T>(Func<T> func)
        {
            var result = default(T);
            Exception error = null;
            MainThread.Post(() => { try { result = func(); } catch (Exception e) { error = e; } });
            MainThread.WaitIdle();
            while (error is TargetInvocationException) error = error.InnerException;
            if (error != null) throw new InvalidOperationException(error.Message, error);
            return result;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MainThread.Stop();
        }

        public void SetGps(double latitude, double longitude) => PhoneState.Gps = (latitude, longitude);

        public void GpsOff() => PhoneState.Gps = null;

        public Page CurrentPage => Run(() => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Leaf(Window));

        Page Window => App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;

        static Page Leaf(Page page) => Chain(page).Last();

        static IEnumerable<Page> Chain(Page page)
        {
            yield return page;
            var inner = (page as NavigationPage)?.CurrentPage ?? (page as FlyoutPage)?.Detail ?? (page as TabbedPage)?.CurrentPage;
            if (inner != null)
                foreach (var p in Chain(inner)) yield return p;
        }

        /// <summary>After the queue empties: raises appearing events for the page now shown, builds its toolbar menu, attaches renderers.</summary>
        void Refresh()
        {
            if (App?.MainPage == null) return;
            var shown = Chain(Window).ToList();
            // On the platform the renderers raise these events; here they come from comparing the
            // page chain before and after each piece of main-thread work, with the innermost
            // disappearing page first.
            foreach (var page in shownPages.Except(shown).Reverse()) page.SendDisappearing();
            var appearing = shown.Except(shownPages).ToList();
            shownPages = shown;
            foreach (var page in appearing) page.SendAppearing();

            var leaf = shown.Last();
            var items = shown.SelectMany(p => p.ToolbarItems).OrderBy(i => i.Priority).ToList();
            if (leaf != menuPage || !items.SequenceEqual(menuItems))
            {
                menuPage = leaf;
                menuItems = items;
                var menu = Toolbar?.Menu;
                menu?.Clear();
                foreach (var item in items) menu?.Add(item.Text);
            }

            var layers = new List<Page> { Window };
            if (Window is FlyoutPage md && md.IsPresented) layers.Add(md.Flyout);
            layers.AddRange(PopupNavigation.Instance.PopupStack);
            foreach (var layer in layers.Concat(shown))
            {
                // Each view shown gets a native view, as the platform's renderers do: its pending alerts go out, it can measure.
                foreach (var view in Visible(layer).OfType<VisualElement>().Where(v => !(bool)platformEnabled.GetValue(v)))
                    platformEnabled.SetValue(view, true);
                // Layout uses the 360 by 640 ScaledScreenSize and drops its exceptions, whereas on
                // the platform an exception thrown during layout would end the app.
                try { layer.Layout(new Rectangle(0, 0, 360, 640)); } catch (Exception) { }
                // Only web views get a renderer here, either the handler registered for their type
                // or WebViewRenderer; on the platform every view gets a renderer.
                foreach (var web in Visible(layer).OfType<WebView>().Where(w => !renderers.ContainsKey(w)))
                {
                    var type = Registrar.Registered.GetHandlerType(web.GetType()) ?? typeof(WebViewRenderer);
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, activity);
                    renderers[web] = renderer;
                    renderer.SetElement(web);
                }
            }
        }

        AToolbar Toolbar => FindView<AToolbar>(activity.Window);

        static T FindView<T>(Android.Views.View view) where T : Android.Views.View
        {
            if (view is T found) return found;
            var group = view as Android.Views.ViewGroup;
            for (var i = 0; group != null && i < group.ChildCount; i++)
                if (FindView<T>(group.GetChildAt(i)) is T inner) return inner;
            return null;
        }
    }
}
