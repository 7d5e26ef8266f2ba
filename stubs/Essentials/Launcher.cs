// Stand-in for Xamarin.Essentials' platform code: Launcher and Share hand the URI or text to the phone's other apps.
using System;
using System.Linq;
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            PhoneState.Show("Opened " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            PhoneState.Show("Share: " + string.Join(" ", new[] { request.Text, request.Uri }.Where(s => !string.IsNullOrEmpty(s))));
            return Task.CompletedTask;
        }
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
        public string Uri { get; set; }
    }
}
