/*
 * Shows a URL in a web view under a given title and logs each navigation to the console. On close,
 * it replaces the main page with a new RootPage on the home page.
 */
using System;
using Acr.UserDialogs;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using RenroFen.Model;
using ZXing;
using ZXing.Net.Mobile.Forms;
using RenroFen.Inbox;
using RenroFen.StarDeals;

using Xamarin.Forms;

namespace RenroFen
{
    public partial class WebViewPage : ContentPage
    {
        public WebViewPage(string url, string title)
        {
            InitializeComponent();
            commonWebView.Source = url;
            Title = title;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Contains is a case-sensitive ordinal match, so any URL holding "tnc" gets the
                // "tnc" icon and every other URL gets "policy".
                this.Icon = url.Contains("tnc")? "tnc": "policy";
            }

        }


        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            Console.WriteLine(e.Url);
        }

        private void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            Console.WriteLine("Navigated " + e.Url);
        }

        private void OnClose(object sender, EventArgs e)
        {
            Application.Current.MainPage = new RootPage(Config.HOMEPAGE);
        }
    }

}
