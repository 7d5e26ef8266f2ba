/*
 * Confirmation popup for redeeming a voucher. The back button pops the popup only when it is the
 * sole popup, and returning true consumes the press. Proceed closes the popup, then calls
 * ProceedRedeem on the page beneath it.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenroFen.StarDeals
{
    public partial class RedeemPopup : PopupPage
    {
        public RedeemPopup()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (PopupNavigation.Instance.PopupStack.Count == 1)
                PopupNavigation.Instance.PopAsync();

            return true;
        }

        async void OnProceed(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();

            // Requires MainPage to be a NavigationPage whose current page is the RedeemPage that
            // opened this popup. Otherwise the cast throws or redeemPage is null.
            var redeemPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as RedeemPage;
            await redeemPage.ProceedRedeem();
        }

        void OnCancel(object sender, EventArgs e) => PopupNavigation.Instance.PopAsync();
    }
}
