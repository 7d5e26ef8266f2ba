/*
 * Configures the native Android web view behind each CustomWebView. On KitKat and later, it also
 * gives the element an EvaluateJavascript delegate that runs script on that control. The delegate
 * queues the script on the main thread. It then waits on a background task until
 * JavascriptCallback hands back the result, so callers can await the script's output as a string.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.OS;
using static Android.Webkit.WebSettings;
using RenroFen;
using RenroFen.Droid;
using Android.Webkit;
using System.Threading.Tasks;
using WebView = Xamarin.Forms.WebView;

[assembly: ExportRenderer(typeof(CustomWebView), typeof(CustomWebViewRenderer))]
namespace RenroFen.Droid
{
    public class CustomWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Control is the native Android WebView. A null NewElement means the element is being
            // detached, so settings are applied only when both exist.
            if (Control != null && e.NewElement != null)
            {
                Control.Settings.JavaScriptEnabled = true;

                // this is so if the content is larger than the webviewer, it's scaled to fit
                if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                {
                    Control.Settings.UseWideViewPort = true; // force WebView to work in older Android versions
                }

                Control.Settings.AllowUniversalAccessFromFileURLs = false;
                Control.Settings.AllowFileAccessFromFileURLs = false;

                // allow access to local content fillewebviewer
                Control.Settings.AllowFileAccess = true;
                
                // if you're going to include plugins
                Control.Settings.SetPluginState(PluginState.On);

                var webView = e.NewElement as CustomWebView;
                
                // Android's WebView.EvaluateJavascript exists from KitKat (API 19), so on older
                // devices the element's delegate is never assigned here.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    webView.EvaluateJavascript = async js =>
                    {
                        // The event starts unset, and only the callback sets it. Both lambdas
                        // capture response, so the value written in the callback is the one
                        // returned below.
                        System.Threading.ManualResetEvent reset = new System.Threading.ManualResetEvent(false);
                        string response = string.Empty;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Control?.EvaluateJavascript(js, new JavascriptCallback(r =>
                            {
                                response = r;
                                reset.Set();
                            }));
                        });
                        // The blocking wait runs on a pool thread because the callback arrives on
                        // the main thread. Blocking a caller that is itself on the main thread
                        // would stop the callback from ever running.
                        await Task.Run(() => reset.WaitOne());
                        return response;
                    };
                }
            }
        }

        internal class JavascriptCallback : Java.Lang.Object, IValueCallback
        {
            private Action<string> _callback;

            public JavascriptCallback(Action<string> callback)
            {
                _callback = callback;
            }

            public void OnReceiveValue(Java.Lang.Object value)
            {
                _callback?.Invoke(System.Convert.ToString(value));
            }
        }
    }
}
