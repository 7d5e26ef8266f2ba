// Stand-in for Mono.Android's Android.Webkit.WebView: loads pages from the phone's network, the app's assets or strings, keeps history, runs scripts in Jint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Jint;
using Jint.Native.Json;
using StandIn;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        const string Assets = "file:///android_asset/";
        const RegexOptions Options = RegexOptions.Singleline | RegexOptions.IgnoreCase;
        readonly List<Page> history = new List<Page>();
        WebViewClient client = new WebViewClient();
        Engine engine;
        int load;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The URL of the page shown.</summary>
        public string Url => Current?.Url;

        /// <summary>The visible text of the page shown, without tags, scripts and styles, a line per block.</summary>
        public string PageText
        {
            get
            {
                var html = Regex.Replace(Current?.Html ?? "", @"<(script|style|head|title)\b.*?</\1\s*>|<!--.*?-->", "", Options);
                html = Regex.Replace(html, @"<(br|/?(p|div|h\d|li|ul|ol|tr|td|th|table|section|header|footer|nav|form|dt|dd))\b[^>]*>", "\n", Options);
                var text = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
                return string.Join("\n", text.Split('\n').Select(line => Regex.Replace(line, @"\s+", " ").Trim()).Where(line => line.Length > 0));
            }
        }

        Page Current => history.LastOrDefault();

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url) => Navigate(Absolute(url), null);

        /// <summary>
        /// mimeType, encoding and historyUrl are ignored and the page is kept under baseUrl, unlike
        /// Android, which records historyUrl as the history entry.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) =>
            Navigate(baseUrl ?? "about:blank", new Page(baseUrl ?? "about:blank", data));

        /// <summary>A person follows a link of the page: the client may take it over, else it loads.</summary>
        public void ClickLink(string url) => MainThread.Post(() =>
        {
            url = Absolute(url);
            if (!client.ShouldOverrideUrlLoading(this, url))
                Navigate(url, null);
        });

        public bool CanGoBack() => history.Count > 1;

        public void GoBack()
        {
            if (!CanGoBack())
                return;
            history.RemoveAt(history.Count - 1);
            Navigate(Current.Url, Current);
        }

        public void StopLoading() => Interlocked.Increment(ref load);

        /// <summary>Runs the page's inline scripts (once a page) and then the script; hands back the result's JSON, "null" for undefined or an error.</summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) =>
            MainThread.Post(() => resultCallback?.OnReceiveValue(new Java.Lang.String(Evaluate(script))));

        string Evaluate(string script)
        {
            try
            {
                // Inline scripts of a page run only at its first evaluation, in Jint with window
                // as the global object and no DOM, and scripts with a src never run, unlike
                // Android, which runs every script as the page loads; a script is also cut off
                // after five seconds.
                if (engine == null)
                {
                    engine = new Engine(o => o.TimeoutInterval(TimeSpan.FromSeconds(5)));
                    engine.Execute("var window = this;");
                    foreach (Match block in Regex.Matches(Current?.Html ?? "", @"<script\b(?![^>]*\bsrc=)[^>]*>(.*?)</script\s*>", Options))
                        try { engine.Execute(block.Groups[1].Value); } catch (Exception) { }
                }
                var json = new JsonSerializer(engine).Serialize(engine.Evaluate(script));
                return json.IsUndefined() ? "null" : json.ToString();
            }
            catch (Exception)
            {
                return "null";
            }
        }

        string Absolute(string url)
        {
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var uri))
                return url;
            if (!uri.IsAbsoluteUri && (Current == null || !Uri.TryCreate(new Uri(Current.Url), uri, out uri)))
                return url;
            return uri.Scheme.StartsWith("http") || uri.IsFile ? uri.AbsoluteUri : url;
        }

        /// <summary>Starts a load that supersedes any still running; a known page (history, string) is shown without fetching.</summary>
        void Navigate(string url, Page page)
        {
            var id = Interlocked.Increment(ref load);
            MainThread.Post(() => Start(url, page, id, 0));
        }

        void Start(string url, Page page, int id, int redirects)
        {
            if (id != load)
                return;
            client.OnPageStarted(this, url, null);
            if (id != load)
                return;
            if (page != null)
                MainThread.Post(() => Show(page, id));
            else if (url.StartsWith(Assets))
                MainThread.Post(() =>
                {
                    var file = Path.Combine(PhoneState.AppFolder, "Assets", Uri.UnescapeDataString(new Uri(url).AbsolutePath.Substring("/android_asset/".Length)));
                    if (File.Exists(file))
                        Show(new Page(url, File.ReadAllText(file)), id);
                    else
                        Fail(url, ClientError.FileNotFound, "net::ERR_FILE_NOT_FOUND", id);
                });
            else if (url.StartsWith("http:") || url.StartsWith("https:"))
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                var cookies = CookieManager.Instance.GetCookie(url);
                if (cookies != null)
                    request.Headers.TryAddWithoutValidation("Cookie", cookies);
                // Sent from here so that the phone counts the request before this work item ends.
                Receive(url, PhoneNetwork.Client.SendAsync(request))
                    .ContinueWith(received => MainThread.Post(() => Received(url, received, id, redirects)), TaskContinuationOptions.ExecuteSynchronously);
            }
            else
                MainThread.Post(() => Fail(url, ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME", id));
        }

        static async Task<Page> Receive(string url, Task<HttpResponseMessage> sending)
        {
            using (var response = await sending.ConfigureAwait(false))
            {
                if (response.Headers.TryGetValues("Set-Cookie", out var cookies))
                    foreach (var cookie in cookies)
                        CookieManager.Instance.SetCookie(url, cookie);
                var location = (int)response.StatusCode / 100 == 3 ? response.Headers.Location : null;
                if (location != null)
                    return new Page(new Uri(new Uri(url), location).AbsoluteUri, null);
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return new Page(url, response.Content.Headers.ContentType?.MediaType?.Contains("html") == false ? WebUtility.HtmlEncode(body) : body);
            }
        }

        /// <summary>A response: the page, or a redirect that goes on as a new navigation unless the client takes it over.</summary>
        void Received(string url, Task<Page> received, int id, int redirects)
        {
            if (id != load)
                return;
            var timedOut = received.IsCanceled || received.Exception?.InnerException is TaskCanceledException;
            // Any failure other than a cancellation is reported as a refused connection in this
            // stub, unlike Android, which gives distinct errors such as a failed host lookup.
            if (!received.IsCompletedSuccessfully)
                Fail(url, timedOut ? ClientError.Timeout : ClientError.Connect, timedOut ? "net::ERR_TIMED_OUT" : "net::ERR_CONNECTION_REFUSED", id);
            else if (received.Result.Html != null)
                Show(received.Result, id);
            else if (redirects == 20)
                Fail(url, ClientError.RedirectLoop, "net::ERR_TOO_MANY_REDIRECTS", id);
            else if (!client.ShouldOverrideUrlLoading(this, received.Result.Url))
                Start(received.Result.Url, null, id, redirects + 1);
        }

        void Show(Page page, int id)
        {
            if (id != load)
                return;
            Commit(page);
            client.OnPageFinished(this, page.Url);
        }

        void Fail(string url, ClientError error, string description, int id)
        {
            if (id != load)
                return;
            Commit(new Page(url, $"<h1>Webpage not available</h1><p>{WebUtility.HtmlEncode(url)}</p><p>{description}</p>"));
            client.OnReceivedError(this, error, description, url);
            client.OnPageFinished(this, url);
        }

        /// <summary>The page becomes the history's last entry; loading the URL shown again replaces it.</summary>
        void Commit(Page page)
        {
            if (Current?.Url == page.Url)
                history[history.Count - 1] = page;
            else
                history.Add(page);
            engine = null;
        }

        sealed class Page
        {
            public Page(string url, string html)
            {
                Url = url;
                Html = html;
            }

            public string Url { get; }
            public string Html { get; }
        }
    }
}
