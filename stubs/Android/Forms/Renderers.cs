// Stand-in for Xamarin.Forms.Platform.Android's renderers: the base view renderer and the web view renderer.
using System;
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms.Internals;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }

    /// <summary>
    /// Not an Android view here, it only holds the element and the native control, whereas
    /// Xamarin.Forms' ViewRenderer is a view group that contains Control.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control) => Control = control;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    /// <summary>Shows a Forms WebView in an Android WebView: loads its source, raises Navigating and Navigated, goes back.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>, IWebViewDelegate
    {
        WebNavigationEvent navigationEvent = WebNavigationEvent.NewPage;
        bool ignoreSourceChanges;

        public WebViewRenderer(Context context) : base(context) { }

        IWebViewController Controller => Element;

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                var webView = new AWebView(Context);
                webView.SetWebViewClient(new FormsWebViewClient(this));
                SetNativeControl(webView);
            }
            if (e.OldElement != null)
            {
                ((IWebViewController)e.OldElement).GoBackRequested -= OnGoBackRequested;
                ((IWebViewController)e.OldElement).EvalRequested -= OnEvalRequested;
            }
            if (e.NewElement != null)
            {
                Controller.GoBackRequested += OnGoBackRequested;
                Controller.EvalRequested += OnEvalRequested;
                Load();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName && !ignoreSourceChanges)
                Load();
        }

        void Load() => Element.Source?.Load(this);

        public void LoadUrl(string url)
        {
            navigationEvent = WebNavigationEvent.NewPage;
            if (!SendNavigatingCanceled(url))
                Control.LoadUrl(url);
        }

        public void LoadHtml(string html, string baseUrl) =>
            Control.LoadDataWithBaseURL(baseUrl ?? "file:///android_asset/", html, "text/html", "UTF-8", null);

        internal bool SendNavigatingCanceled(string url)
        {
            var args = new WebNavigatingEventArgs(navigationEvent, new UrlWebViewSource { Url = url }, url);
            Controller.SendNavigating(args);
            return args.Cancel;
        }

        internal void SendNavigated(string url, WebNavigationResult result)
        {
            var source = new UrlWebViewSource { Url = url };
            if (result == WebNavigationResult.Success && !(Element.Source is HtmlWebViewSource))
            {
                ignoreSourceChanges = true;
                ((IElementController)Element).SetValueFromRenderer(WebView.SourceProperty, source);
                ignoreSourceChanges = false;
            }
            // Only CanGoBack is updated here; Xamarin.Forms' renderer also sets CanGoForward.
            Controller.CanGoBack = Control.CanGoBack();
            Controller.SendNavigated(new WebNavigatedEventArgs(navigationEvent, source, url, result));
            navigationEvent = WebNavigationEvent.NewPage;
        }

        void OnGoBackRequested(object sender, EventArgs e)
        {
            if (!Control.CanGoBack())
                return;
            navigationEvent = WebNavigationEvent.Back;
            Control.GoBack();
        }

        void OnEvalRequested(object sender, EvalRequested e) => Control.EvaluateJavascript(e.Script, null);

        class FormsWebViewClient : global::Android.Webkit.WebViewClient
        {
            readonly WebViewRenderer renderer;
            WebNavigationResult result = WebNavigationResult.Success;

            public FormsWebViewClient(WebViewRenderer renderer)
            {
                this.renderer = renderer;
            }

            public override bool ShouldOverrideUrlLoading(AWebView view, string url) => renderer.SendNavigatingCanceled(url);

            public override void OnPageStarted(AWebView view, string url, global::Android.Graphics.Bitmap favicon) =>
                result = WebNavigationResult.Success;

            public override void OnReceivedError(AWebView view, global::Android.Webkit.ClientError errorCode, string description, string failingUrl) =>
                result = WebNavigationResult.Failure;

            public override void OnPageFinished(AWebView view, string url)
            {
                renderer.SendNavigated(url, result);
                result = WebNavigationResult.Success;
            }
        }
    }
}
