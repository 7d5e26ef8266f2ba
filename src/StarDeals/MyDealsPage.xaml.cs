/*
 * Loads the member's downloaded vouchers from the myDealList endpoint the first time the page
 * appears and lists them. Tapping a row opens DealDetailsPage in voucher mode. The request is
 * signed over the member_id text, and an empty result shows a 360-high empty layout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using RenroFen.Model;
using Xamarin.Forms;

namespace RenroFen.StarDeals
{
    public partial class MyDealsPage : BasePage
    {
        const string baseUrl = "https://www.retailer.example/mapi/StarDeal";

        List<Voucher> myDeals = new List<Voucher>();
        bool hasAppeared;

        public MyDealsPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Later appearances, such as returning from a voucher's details, keep the current list
            // without a new request.
            if (!hasAppeared)
                await GetMyDeals();
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            myDealsListView.SelectedItem = null;
            Navigation.PushAsync(new DealDetailsPage(e.Item as Voucher));
        }

        /// <summary>
        /// Closing switches the top bar to tab 1.
        /// </summary>
        void OnClose(object sender, EventArgs e)
        {
            topBar.OnTab1(sender, e);
        }

        async Task GetMyDeals()
        {
            try
            {
                // The flag is set before the UserId check, so even when the welcome page is shown
                // instead, reappearing does not fetch again.
                hasAppeared = true;

                if (String.IsNullOrEmpty(Config.UserId))
                {
                    await Navigation.PushModalAsync(new WelcomePage(true));
                    return;
                }

                // The indicator is shown only after the UserId check. The finally block still
                // calls HideLoading on the early return.
                UserDialogs.Instance.ShowLoading();

                var signatureText = $"member_id={Config.UserId}";
                var url = baseUrl.AppendPathSegment("myDealList").SetQueryParams(new
                {
                    member_id = Config.UserId,
                    signature = GenerateSignature(signatureText, true)
                });

                var result = await url.GetJsonAsync<ApiResponse>();

                if (result.Status == 0) { throw new Exception(result.Message); }

                myDeals = JsonConvert.DeserializeObject<List<Voucher>>(result.Data.ToString());

                myDealsListView.ItemsSource = myDeals;

                emptyLayout.IsVisible = myDeals.Count == 0;
                emptyLayout.HeightRequest = emptyLayout.IsVisible ? 360 : 0;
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
    }
}
