// The stand-in phone's screen: what is shown, as text, and the person's taps, typing and back button.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Acr.UserDialogs;
using Android.Graphics;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using ZXing.Net.Mobile.Forms;
using CarouselView = PanCardView.CarouselView;
using Color = Xamarin.Forms.Color;
using Image = Xamarin.Forms.Image;

namespace StandIn
{
    public sealed partial class Phone
    {
        /// <summary>The screen as text: toolbar, page, side menu, popups, alert, loading dialog and what the OS showed.</summary>
        public string Screen() => Run(() =>
        {
            var text = new StringBuilder();
            var logo = FindView<Android.Widget.ImageView>(activity.Window);
            if (Toolbar != null && shownPages.Any(p => p is NavigationPage))
            {
                var bar = string.Join(" | ", menuItems.Select((item, i) => item.Text + Badge(i)));
                var title = new[] { Leaf(Window).Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(Leaf(Window)) ? "<" : null, logo?.Visibility == Android.Views.ViewStates.Visible ? "logo" : null, Leaf(Window).Title };
                text.AppendLine($"[{string.Join(" ", title.Where(t => !string.IsNullOrEmpty(t)))}] {bar}".TrimEnd());
            }
            foreach (var layer in Layers())
            {
                text.AppendLine($"== {(layer as Page)?.Title ?? layer.GetType().Name} ==");
                foreach (var line in Lines(layer)) text.AppendLine(line);
            }
            if (Chain(Window).OfType<TabbedPage>().FirstOrDefault() is TabbedPage tabs)
                text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"*{c.Title}*" : c.Title)));
            if (UserDialogs.IsLoading) text.AppendLine($"(loading {UserDialogs.LoadingTitle})".Replace(" )", ")"));
            foreach (var alert in alerts)
                text.AppendLine($"!! {string.Join(": ", new[] { alert.Title, alert.Message }.Where(t => !string.IsNullOrEmpty(t)))} [{alert.Cancel}]{(alert.Accept != null ? $" [{alert.Accept}]" : "")}");
            lock (PhoneState.Notes) foreach (var note in PhoneState.Notes) text.AppendLine("(" + note + ")");
            lock (MainThread.Errors) foreach (var e in MainThread.Errors) text.AppendLine("!! app error: " + e.Message);
            return text.ToString();
        });

        /// <summary>The pages shown, bottom first: the window (or the side menu over it) and the popups.</summary>
        List<Page> Layers()
        {
            var layers = new List<Page>();
            var root = Chain(Window).OfType<FlyoutPage>().FirstOrDefault();
            layers.Add(root != null && root.IsPresented ? root.Flyout : Leaf(Window));
            layers.AddRange(PopupNavigation.Instance.PopupStack);
            return layers;
        }

        string Badge(int index)
        {
            var icon = Toolbar?.Menu.Size() > index ? Toolbar.Menu.GetItem(index).Icon : null;
            if (icon == null) return "";
            var canvas = new Canvas();
            icon.Draw(canvas);
            var texts = canvas.Drawn.Where(d => d.StartsWith("text ")).Select(d => d.Split(' ')[1]);
            return texts.Any() ? " (" + string.Join(" ", texts) + ")" : "";
        }

        static IEnumerable<Element> Children(Element element)
        {
            if (element is ListView list) return list.Header is View header ? new[] { header } : Enumerable.Empty<Element>();
            if (element is CarouselView) return Enumerable.Empty<Element>();
            return ((IElementController)element).LogicalChildren;
        }

        /// <summary>Every visible element under the root, itself included, in document order.</summary>
        static IEnumerable<Element> Visible(Element root)
        {
            // IsVisible alone decides what counts as shown, so elements scrolled off, clipped or
            // covered by others still count, unlike what a real screen displays.
            if (root is VisualElement v && !v.IsVisible) yield break;
            yield return root;
            foreach (var child in Children(root))
                foreach (var e in Visible(child)) yield return e;
        }

        IEnumerable<string> Lines(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            var line = Line(e);
            if (!string.IsNullOrWhiteSpace(line)) yield return line;
            foreach (var child in Children(e))
                foreach (var childLine in Lines(child)) yield return childLine;
            if (e is ListView list)
                foreach (var (cell, i) in Cells(list)) yield return "- " + CellText(cell);
            if (e is CarouselView carousel && carousel.ItemsSource is IList slides && slides.Count > 0)
            {
                var index = Math.Max(0, Math.Min(carousel.SelectedIndex, slides.Count - 1));
                var content = carousel.ItemTemplate?.CreateContent() as View;
                if (content != null) content.BindingContext = slides[index];
                yield return $"carousel {index + 1}/{slides.Count}: {(content == null ? slides[index]?.ToString() : Flat(content))}";
            }
        }

        string Line(Element e)
        {
            switch (e)
            {
                case Button b: return $"[{b.Text}]";
                case Label l: return Bold(l.FontAttributes, l.TextType == TextType.Html ? System.Text.RegularExpressions.Regex.Replace(l.Text ?? "", "<[^>]+>", "") : l.Text ?? l.FormattedText?.ToString());
                case SearchBar s: return $"<{s.Placeholder}: {s.Text}>";
                case Entry en: return $"<{en.Placeholder}: {(en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text)}>";
                case Editor ed: return $"<{ed.Placeholder}: {ed.Text}>";
                case ZXingBarcodeImageView code:
                    var matrix = code.Encode();
                    var zoom = 1.0;
                    for (Element x = code; x != null; x = x.Parent) zoom *= (x as VisualElement)?.Scale ?? 1;
                    return matrix == null ? "(no barcode)" : $"barcode {code.BarcodeFormat} {code.BarcodeValue} ({matrix.Width}x{matrix.Height}){(zoom != 1 ? $" zoom {zoom:0.##}" : "")}";
                case Map map:
                    var region = map.VisibleRegion;
                    var pins = string.Join("; ", map.Pins.Select(pin => $"{pin.Label} ({pin.Address}) at {pin.Position.Latitude:0.####},{pin.Position.Longitude:0.####}"));
                    return region == null ? $"map: {pins}" : $"map {region.Center.Latitude:0.####},{region.Center.Longitude:0.####} span {region.LatitudeDegrees:0.####}: {pins}";
                case Image image when image.Source is UriImageSource || image.Source is FileImageSource:
                    var source = (image.Source as UriImageSource)?.Uri.ToString() ?? ((FileImageSource)image.Source).File;
                    return $"(image {source.Substring(source.LastIndexOf('/') + 1)})";
                case WebView web: return $"web {Url(web)} : {WebText(web)}";
                default: return null;
            }
        }

        static string Bold(FontAttributes font, string text) =>
            string.IsNullOrEmpty(text) ? null : font.HasFlag(FontAttributes.Bold) ? $"*{text}*" : text;

        static string Url(WebView web) => (web.Source as UrlWebViewSource)?.Url ?? (web.Source is HtmlWebViewSource ? "(html)" : "");

        /// <summary>The page text of the web view's native view, cut short.</summary>
        string WebText(WebView web)
        {
            var text = renderers.TryGetValue(web, out var r) ? ((Xamarin.Forms.Platform.Android.WebViewRenderer)r).Control?.PageText ?? "" : "";
            return text.Length > 300 ? text.Substring(0, 300) + "…" : text;
        }

        static IEnumerable<(Cell, int)> Cells(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < items.Count; i++) yield return (items[i], i);
        }

        string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell t: return string.Join(" | ", new[] { t.Text, t.Detail }.Where(x => !string.IsNullOrEmpty(x)));
                case ViewCell v: return Flat(v.View);
                default: return cell.ToString();
            }
        }

        string Flat(Element view) => string.Join(" | ", Lines(view));

        // ---- input ----

        /// <summary>Taps what is shown with that x:Name or text: an alert button, a toolbar item, a button, a tap gesture or a list row.</summary>
        public void Tap(string target) => Act(() =>
        {
            if (alerts.Count > 0)
            {
                var alert = alerts[alerts.Count - 1];
                if (!Same(alert.Accept, target) && !Same(alert.Cancel, target))
                    throw new InvalidOperationException($"An alert is open; its buttons are [{alert.Cancel}] {(alert.Accept != null ? $"[{alert.Accept}]" : "")}");
                alerts.Remove(alert);
                alert.SetResult(Same(alert.Accept, target));
                return;
            }
            var top = Layers().Last();
            if (top is PopupPage popup && target == "background")
            {
                popup.SendBackgroundClick();
                return;
            }
            if (!(top is PopupPage) && top == Leaf(Window))
            {
                var item = menuItems.FirstOrDefault(i => Same(i.Text, target));
                if (item != null) { ((IMenuItemController)item).Activate(); return; }
            }
            var tab = Chain(Window).OfType<TabbedPage>().FirstOrDefault()?.Children.FirstOrDefault(c => Same(c.Title, target));
            if (tab != null && top == Leaf(Window)) { ((TabbedPage)tab.Parent).CurrentPage = tab; return; }
            // Where a real tap lands at a point on the screen, this lookup goes by name or text
            // and takes the first hit in this order: an x:Name, exact button or label text, an
            // exact list row, then text or a row that only contains the target.
            var found = Named(top, target) ?? Visible(top).FirstOrDefault(e => Same(Text(e), target)) ?? Row(top, target, true)
                ?? Visible(top).FirstOrDefault(e => Text(e)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0) ?? Row(top, target, false);
            if (found == null)
                throw new InvalidOperationException($"Nothing shown is named or reads \"{target}\"");
            if (found is Action row) { row(); return; }
            // From the found element up to the page, the nearest button or tap gesture takes the
            // tap, so a label inside a tappable view fires that view's recognizer; a button gets
            // Clicked only, without the Pressed and Released a real touch raises.
            for (var e = (Element)found; e != null && e != top.Parent; e = e.Parent)
            {
                if (e is Button button) { button.SendClicked(); return; }
                var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null) { tap.SendTapped((View)e); return; }
            }
            throw new InvalidOperationException($"\"{target}\" is shown but cannot be tapped");
        });

        /// <summary>Types into the field with that x:Name or placeholder, then presses enter.</summary>
        public void Type(string target, string text) => Act(() =>
        {
            var top = Layers().Last();
            var field = Named(top, target) as InputView ?? Visible(top).OfType<InputView>().FirstOrDefault(i => Same(i.Placeholder, target))
                ?? throw new InvalidOperationException($"No field is named \"{target}\"");
            // The whole text is set at once, and enter is pressed only for a search bar or an
            // entry, where a real keyboard would change the text key by key.
            field.Text = text;
            if (field is SearchBar search) search.OnSearchButtonPressed();
            (field as Entry)?.SendCompleted();
        });

        /// <summary>The back button: an alert is dismissed, a popup or the side menu closed, else the page handles it.</summary>
        public void Back() => Act(() =>
        {
            if (alerts.Count > 0)
            {
                var alert = alerts[alerts.Count - 1];
                alerts.Remove(alert);
                alert.SetResult(false);
                return;
            }
            if (PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupPage popup)
            {
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                return;
            }
            if (Window is FlyoutPage root && root.IsPresented) { root.IsPresented = false; return; }
            if (Window.SendBackButtonPressed()) return;
            if (App.MainPage.Navigation.ModalStack.Count > 0) { App.MainPage.Navigation.PopModalAsync(); return; }
            PhoneState.Show("The app went to the background");
        });

        /// <summary>Opens the side menu.</summary>
        public void Menu() => Act(() =>
        {
            var root = Chain(Window).OfType<FlyoutPage>().FirstOrDefault() ?? throw new InvalidOperationException("This screen has no side menu");
            root.IsPresented = true;
        });

        /// <summary>Follows a link in the web view shown.</summary>
        public void Open(string url) => Act(() =>
        {
            var web = Visible(Layers().Last()).OfType<WebView>().FirstOrDefault() ?? throw new InvalidOperationException("No web view is shown");
            ((Xamarin.Forms.Platform.Android.WebViewRenderer)renderers[web]).Control.ClickLink(url);
        });

        void Act(Action action)
        {
            lock (PhoneState.Notes) PhoneState.Notes.Clear();
            lock (MainThread.Errors) MainThread.Errors.Clear();
            Run(action);
        }

        static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        static string Text(Element e) => (e as Button)?.Text ?? (e as Label)?.Text;

        static Element Named(Element top, string name)
        {
            var shown = new HashSet<Element>(Visible(top));
            return shown.Select(e => NameScope.GetNameScope(e)?.FindByName(name) as Element).FirstOrDefault(e => e != null && shown.Contains(e));
        }

        /// <summary>A list row whose text equals (or contains) the target, as the action of tapping it.</summary>
        object Row(Element top, string target, bool exact)
        {
            foreach (var list in Visible(top).OfType<ListView>())
                foreach (var (cell, i) in Cells(list))
                {
                    var text = CellText(cell);
                    var match = exact ? text.Split(new[] { " | " }, StringSplitOptions.None).Any(t => Same(t.Trim('*'), target))
                        : text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0;
                    if (match) return (Action)(() => list.NotifyRowTapped(i, cell));
                }
            return null;
        }
    }
}
