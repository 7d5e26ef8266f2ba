/*
 * Shows a list of star deals fetched from a remote API: either all deals, those matching a typed
 * search, or those in one category. Each of the three loaders clears the shared deals list,
 * requests JSON, throws when Status is 0, parses the Data payload into deals and passes it to
 * SetItemsSource, with a loading indicator shown for the whole request. SetItemsSource also
 * records in backToHomePage whether the list is unfiltered. OnClose reads that flag to decide
 * between leaving for the home page and reloading the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using RenroFen.Model;
using Xamarin.Forms;

namespace RenroFen.StarDeals
{
    public partial class AllDealsPage : BasePage
    {
        const string baseUrl = "https://www.retailer.example/mapi/StarDeal";

        public static List<StarDeal> deals;
        bool backToHomePage;

        public AllDealsPage(StarDealCategory category = null)
        {
            SelectedStarDealTab = Config.StarDealTabs.All;

            InitializeComponent();
                        
            searchEntry.SearchCommand = new Command(async () => { await OnSearch(); });

            // A category is used only if its Key or its Remarks is non-empty, otherwise the full
            // list loads. Either load is queued on the main thread, so it runs after the
            // constructor returns instead of being awaited inside it.
            if(category != null && (!String.IsNullOrEmpty(category.Key) || !String.IsNullOrEmpty(category.Remarks)))
                Device.BeginInvokeOnMainThread(async () => await FilterByCategory(category));
            else
                Device.BeginInvokeOnMainThread(async () => await InitData());
        }

        async Task InitData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                searchEntry.Text = "";
                
                backToHomePage = true;
                // If the request fails, deals stays empty, but the list view keeps its previous
                // items because SetItemsSource is not reached.
                deals = new List<StarDeal>();
                                
				var url = baseUrl.AppendPathSegment("listAll");
				var result = await url.GetJsonAsync<ApiResponse>();

				// A Status of 0 is treated as failure; throwing sends the server's Message to the
				// catch block for reporting.
				if (result.Status == 0) { throw new Exception(result.Message); }

                // Data is turned into its string form and parsed as a list of StarDeal.
                deals = JsonConvert.DeserializeObject<List<StarDeal>>(result.Data.ToString());

                // The default goBackHomePage of true makes the empty text and close button refer
                // to the home page.
                SetItemsSource(deals);
            }
            catch (Exception ex)
            {
                HandleException(ex,"Oops, something went wrong");
            }
            finally 
            { 
                UserDialogs.Instance.HideLoading();
            }
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the tapped row from staying highlighted after returning
            // from the details page.
            allDealsListView.SelectedItem = null;
            Navigation.PushAsync(new DealDetailsPage(e.Item as StarDeal));
        }

        async Task OnSearch()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                // The term is trimmed and lower-cased before sending, so "  Pizza " is sent as
                // q=pizza.
                var search = searchEntry.Text.Trim().ToLower();
                
                deals = new List<StarDeal>();

                var url = baseUrl.AppendPathSegment("filterList").SetQueryParams(new
                {
                    q = search
                });

                var result = await url.GetJsonAsync<ApiResponse>();

                if (result.Status == 0) { throw new Exception(result.Message); }

                deals = JsonConvert.DeserializeObject<List<StarDeal>>(result.Data.ToString());
                
                // Passing false marks the list as filtered, so an empty result suggests another
                // keyword and the close button offers to show all deals.
                SetItemsSource(deals, false);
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
        /// After an unfiltered list, the whole main page is replaced by the home RootPage. After a
        /// search or category filter, the full list reloads, and that sets backToHomePage back to
        /// true.
        /// </summary>
        async void OnClose(object sender, EventArgs e)
        {
            if (backToHomePage)
                Application.Current.MainPage = new RootPage(Config.HOMEPAGE);
            else
                await InitData();
        }

        async Task FilterByCategory(StarDealCategory category)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                
                deals = new List<StarDeal>();

                var url = baseUrl.AppendPathSegment("filterList").SetQueryParams(new
                {
                    q_remarks = category.Remarks,
                    q_type = category.Key
                });

                // Any %20 in the built URL is rewritten as +, so a remarks value of "Food Court"
                // is sent as Food+Court.
                var encodedUrl = url.ToString().Replace("%20", "+");

                var result = await encodedUrl.GetJsonAsync<ApiResponse>();

                if (result.Status == 0) { throw new Exception(result.Message); }

                deals = JsonConvert.DeserializeObject<List<StarDeal>>(result.Data.ToString());

                SetItemsSource(deals, false);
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
        /// The empty layout gets a height of 360 only when source has no items; a height of 0
        /// collapses it otherwise. goBackHomePage is stored for OnClose and also picks the empty
        /// message and close button text.
        /// </summary>
        void SetItemsSource(IEnumerable<StarDeal> source, bool goBackHomePage = true)
        {
            allDealsListView.ItemsSource = source;

            emptyLayout.IsVisible = !source.Any();
            emptyLayout.HeightRequest = emptyLayout.IsVisible ? 360 : 0;
            backToHomePage = goBackHomePage;

            emptyLabel.Text = backToHomePage ? "No deals at the moment" : "No deals matching your search criteria, try other keyword or category";
            closeButton.Text = backToHomePage ? "Back To Home Page" : "Show All Deals";
        }
    }
}
