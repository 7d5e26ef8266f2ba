// Stand-in for Mono.Android's Android.Webkit: web view settings, the web view client, script callbacks, errors and cookies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings()
        {
        }

        public enum PluginState
        {
            On,
            OnDemand,
            Off
        }

        public bool JavaScriptEnabled { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool AllowFileAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }

        /// <summary>No plug-in runs in a web view since Android 4.3, so the state changes nothing.</summary>
        public void SetPluginState(PluginState state)
        {
        }
    }

    public enum ClientError
    {
        Unknown = -1,
        Connect = -6,
        Timeout = -8,
        RedirectLoop = -9,
        UnsupportedScheme = -10,
        FileNotFound = -14
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    /// <summary>The web view's cookies, kept per host.</summary>
    public class CookieManager : Java.Lang.Object
    {
        readonly Dictionary<string, Dictionary<string, string>> hosts = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookie()
        {
            lock (hosts)
                hosts.Clear();
        }

        /// <summary>Keeps a Set-Cookie value for the URL's host; one with Max-Age 0 or a past Expires removes the cookie.</summary>
        public void SetCookie(string url, string value)
        {
            var host = Host(url);
            var parts = value.Split(';').Select(p => p.Split(new[] { '=' }, 2).Select(s => s.Trim()).ToArray()).ToArray();
            if (host == null || parts[0].Length < 2 || parts[0][0].Length == 0)
                return;
            var expired = parts.Skip(1).Any(a => a.Length == 2 &&
                (a[0].Equals("Max-Age", StringComparison.OrdinalIgnoreCase) && int.TryParse(a[1], out var age) && age <= 0
                || a[0].Equals("Expires", StringComparison.OrdinalIgnoreCase) && DateTimeOffset.TryParse(a[1], out var at) && at < DateTimeOffset.UtcNow));
            lock (hosts)
            {
                if (!hosts.TryGetValue(host, out var jar))
                    hosts[host] = jar = new Dictionary<string, string>();
                if (expired)
                    jar.Remove(parts[0][0]);
                else
                    jar[parts[0][0]] = parts[0][1];
            }
        }

        /// <summary>The cookies of the URL's host as a Cookie header value; null when there are none.</summary>
        public string GetCookie(string url)
        {
            var host = Host(url);
            lock (hosts)
                return host != null && hosts.TryGetValue(host, out var jar) && jar.Count > 0 ? string.Join("; ", jar.Select(c => c.Key + "=" + c.Value)) : null;
        }

        static string Host(string url) => Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : null;
    }
}
