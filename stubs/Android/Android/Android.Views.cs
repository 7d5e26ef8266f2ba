// Stand-in for Mono.Android's Android.Views: views, view groups, menus and the layout inflater.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using StandIn;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public ViewStates Visibility { get; set; }

        public virtual View FindViewById(int id) => id == Id ? this : null;
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        public void AddView(View child) => children.Add(child);

        public void RemoveAllViews() => children.Clear();

        public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem Add(string title);
        void Clear();
    }

    public interface IMenuItem
    {
        string Title { get; }
        Drawable Icon { get; }
        IMenuItem SetIcon(Drawable icon);
    }

    class ListMenu : IMenu
    {
        readonly List<IMenuItem> items = new List<IMenuItem>();

        public int Size() => items.Count;

        public IMenuItem GetItem(int index) => items[index];

        public IMenuItem Add(string title)
        {
            var item = new Item { Title = title };
            items.Add(item);
            return item;
        }

        public void Clear() => items.Clear();

        class Item : IMenuItem
        {
            public string Title { get; set; }

            public Drawable Icon { get; private set; }

            public IMenuItem SetIcon(Drawable icon)
            {
                Icon = icon;
                return this;
            }
        }
    }

    public class LayoutInflater
    {
        static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        internal LayoutInflater(Context context) => this.context = context;

        /// <summary>Builds the views of Resources/layout/NAME.xml, NAME being the app's Resource.Layout constant of that value; with a root, adds them to it and returns the root.</summary>
        public View Inflate(int layoutResource, ViewGroup root)
        {
            var assembly = context.GetType().Assembly;
            var name = Constants(assembly, "Layout").First(f => (int)f.GetRawConstantValue() == layoutResource).Name;
            // Layouts are read as XML files from the app folder at inflation time, unlike Android,
            // which inflates compiled resources from the package.
            var file = Directory.GetFiles(Path.Combine(PhoneState.AppFolder, "Resources", "layout"), "*.xml")
                .First(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            var view = Build(XElement.Load(file), Constants(assembly, "Id").ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue()));
            if (root == null)
                return view;
            root.AddView(view);
            return root;
        }

        static IEnumerable<FieldInfo> Constants(Assembly assembly, string kind) =>
            assembly.GetTypes().First(t => t.DeclaringType?.Name == "Resource" && t.Name == kind).GetFields().Where(f => f.IsLiteral);

        View Build(XElement element, Dictionary<string, int> ids)
        {
            var tag = element.Name.LocalName;
            // Only ImageView and toolbar tags get their own class here; every other tag becomes a
            // plain ViewGroup or View, unlike Android, which instantiates the class the tag names.
            var view = tag == "ImageView" ? new ImageView(context)
                : tag.EndsWith("Toolbar") ? new AndroidX.AppCompat.Widget.Toolbar(context)
                : element.HasElements ? new ViewGroup(context) : new View(context);
            var id = element.Attribute(Ns + "id")?.Value;
            if (id != null)
            {
                var name = id.Substring(id.IndexOf('/') + 1);
                view.Id = ids.TryGetValue(name, out var value) ? value : throw new InvalidOperationException("Resource.Id has no " + name);
            }
            var visibility = element.Attribute(Ns + "visibility")?.Value;
            // Only id and visibility are read in this stub; Android applies every attribute the
            // layout sets.
            view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child, ids));
            return view;
        }
    }
}
