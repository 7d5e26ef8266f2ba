/*
 * Shows a popup page built from its XAML. Tapping the close control pops every popup on the
 * plug-in's stack, not only this one.
 */
using System;
using Flurl.Http;
using Flurl;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenroFen
{
    public partial class ContestPopupPage : PopupPage
    {
        public ContestPopupPage()
        {
            InitializeComponent();
        }

        private async void CloseButton_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
