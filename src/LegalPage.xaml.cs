/*
 * Tabbed page with two WebViewPage tabs, each loading a remote terms or policy page under a short
 * title.
 */
using Xamarin.Forms;

namespace RenroFen
{
    public partial class LegalPage : TabbedPage
    {
        public LegalPage()
        {
            Children.Add(new WebViewPage("https://www.elredex.com.my/app/tnc", "T&C"));
            Children.Add(new WebViewPage("https://www.elredex.com.my/app/policy", "Policy"));
        }
    }
}
