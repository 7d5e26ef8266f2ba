/*
 * Declares the platform services that shared code calls, such as app metadata, cookie clearing,
 * toolbar badges and location settings.
 */
using Xamarin.Forms;

namespace RenroFen
{
	public interface INative
	{
		string AppVersionName { get; }
		string PackageName { get; }
		string AppName { get; }
		void ClearWebViewCookie ();
		string BaseUrl { get; }
		bool NetworkReachable { get; }
		void ShowToolbarIcon (bool visible);
		void OpenLocationSettings ();
		void SetBadge(Page page, int toolbarIndex, string value, Color backgroundColor, Color textColor);
	}
}
