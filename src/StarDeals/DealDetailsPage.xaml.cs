/*
 * Shows the details of either a deal not yet downloaded or a voucher the member already owns,
 * depending on which constructor is used. The voucher constructor sets redeem, which makes the
 * bottom button open RedeemPage instead of requesting a voucher download. Both constructors
 * compute a TimeLeft text, keep the item in selectedDeal and bind it as the page's context. A
 * Voucher is stored in the StarDeal field, so the location, contact and website handlers work for
 * both kinds.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using RenroFen.Model;
using Xamarin.Forms;

namespace RenroFen.StarDeals
{
    public partial class DealDetailsPage : BasePage
    {
        const string baseUrl = "https://www.retailer.example/mapi/StarDeal";

        StarDeal selectedDeal;
        Voucher selectedVoucher;
        bool redeem;

        public DealDetailsPage(StarDeal deal)
        {
            InitializeComponent();

            Title = deal.Merchant;

            // A deal counts down to its ExpiryDate, while a voucher counts down to its
            // RedeemEndDate.
            deal.TimeLeft = CalculateTimeLeft(deal.ExpiryDate);
            selectedDeal = deal;
            bottomLabel.Text = "I want this Deal !";

            // Each arrow is shown only when there is something for it to open.
            locationRightArrow.IsVisible = deal.Locations.Count > 0;
            websiteRightArrow.IsVisible = !String.IsNullOrEmpty(deal.Website);

            if (string.IsNullOrEmpty(deal.ContactNo))
                deal.ContactNo = string.Empty;

            BindingContext = deal;
        }

        public DealDetailsPage(Voucher voucher)
        {
            InitializeComponent();

            redeem = true;
            Title = voucher.Merchant;

            voucher.TimeLeft = CalculateTimeLeft(voucher.RedeemEndDate);
            // The voucher fills both fields: selectedDeal for the shared handlers and
            // selectedVoucher for RedeemPage.
            selectedDeal = voucher;
            selectedVoucher = voucher;
            bottomLabel.Text = "Redeem";
            locationRightArrow.IsVisible = voucher.Locations.Count > 0;

            BindingContext = voucher;

        }

        /// <summary>
        /// Without a UserId, the welcome page opens modally and the order stops there; the user has
        /// to tap again afterwards.
        /// </summary>
        async void OnOrder(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Config.UserId))
            {
                await Navigation.PushModalAsync(new WelcomePage(true));
                return;
            }

            if (redeem)
                await Navigation.PushAsync(new RedeemPage(selectedVoucher));
            else
                await DownloadVoucher();

        }

        void OnLocation(object sender, EventArgs e)
        {
            if (selectedDeal.Locations != null)
                this.Navigation.PushAsync(new DealLocationListPage(selectedDeal));
        }

        void OnContact(object sender, EventArgs e)
        {
            // The sms: URI opens the messaging app with the contact number filled in.
            if (!string.IsNullOrEmpty(selectedDeal.ContactNo))
                Device.OpenUri(new Uri($"sms:{selectedDeal.ContactNo}"));
        }

        void OnWebsite(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(selectedDeal.Website))
            {
                if (!selectedDeal.Website.StartsWith("http://") && !selectedDeal.Website.StartsWith("https://"))
                    selectedDeal.Website = "http://" + selectedDeal.Website;

                Device.OpenUri(new Uri(selectedDeal.Website));
            }
        }

        async Task DownloadVoucher()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                // The signed text holds the same member and deal values that are sent as query
                // parameters, member_id first.
                var signatureText = $"member_id={Config.UserId}&star_deal_id={selectedDeal.Id}";
                var url = baseUrl.AppendPathSegment("downloadVoucher").SetQueryParams(new
                {
                    member_id = Config.UserId,
                    star_deal_id = selectedDeal.Id,
                    signature = GenerateSignature(signatureText, true)
                });
                var result = await url.GetJsonAsync<ApiResponse>();

                if (result.Status == 0) { throw new Exception(result.Message); }

                // The confirmation page opens with isRedeem false, i.e. in download mode.
                await Navigation.PushAsync(new DealDownloadCompletePage());  
            }
            catch (Exception ex)
            {
                HandleException(ex, "Oops, something went wrong");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Picks the coarsest non-zero unit, measured from local time. For example, 1 day 5 hours
        /// gives "1 day(s)", 0 days 3 hours gives "3 hours", and 0 days 0 hours 45 minutes gives
        /// "45 minutes".
        /// </summary>
        string CalculateTimeLeft(DateTime endDate)
        {
            var timeLeft = endDate - DateTime.Now;

            string formattedTimeLeft = $"{timeLeft.Days} day(s)";
            if (timeLeft.Days == 0)
                formattedTimeLeft = $"{timeLeft.Hours} hours";
            if (timeLeft.Days == 0 && timeLeft.Hours == 0)
                formattedTimeLeft = $"{timeLeft.Minutes} minutes";

            return formattedTimeLeft;
        }
    }
}
