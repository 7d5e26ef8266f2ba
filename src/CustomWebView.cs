using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RenroFen
{
    /// <summary>
    /// A WebView whose platform renderer sets EvaluateJavascript; the result comes JSON-encoded.
    /// </summary>
    public class CustomWebView : WebView
    {
        public Func<string, Task<string>> EvaluateJavascript { get; set; }
    }
}
