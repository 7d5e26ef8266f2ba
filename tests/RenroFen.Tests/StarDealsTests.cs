/*
 * Drives the Star Deals screens through the simulated phone and checks what appears on screen
 * against the deal records in Deals. It covers listing, search, filtering, distance ordering, deal
 * details, saving a deal and redeeming a voucher. The helpers rebuild the expected rows on their
 * own: Filtered repeats the category and state filter, Km computes great-circle distance, and
 * SaveDeal walks from the Star Deals tab to a saved deal. Most tests start from the welcome page,
 * either tapping Continue as a guest or calling SignIn first. A few tests build pages or models
 * directly on the UI thread through phone.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using RenroFen.Model;
using RenroFen.StarDeals;
using Xamarin.Forms;
using Xunit;

namespace RenroFen.Tests
{
    public class StarDealsTests : AppTest
    {
        /// <summary>The server's filter: a category (All for any) and states, "online" meaning an online deal.</summary>
        static IEnumerable<string> Filtered(string category, string remarks)
        {
            // An empty remarks string gives no states, so every deal in the category passes.
            // "Selangor,Johor" passes a deal with an outlet in either state. "online" passes a
            // deal only through its online flag, never through outlet states.
            var states = remarks.Split(',', StringSplitOptions.RemoveEmptyEntries);
            return Deals.Where(d => (category == "All" || ((string)d["category"]).Equals(category, StringComparison.OrdinalIgnoreCase))
                && (states.Length == 0 || states.Any(s => s == "online" ? (bool?)d["online"] == true : Outlets(d).Any(o => (string)o["state"] == s)))).Select(Row);
        }

        /// <summary>
        /// Haversine distance in kilometres from the given point to an outlet's latitude and
        /// longitude, using a 6371 km Earth radius.
        /// </summary>
        static double Km(double lat1, double lon1, JsonObject outlet)
        {
            double R(double x) => x * Math.PI / 180;
            double lat2 = (double)outlet["latitude"], lon2 = (double)outlet["longitude"];
            var h = Math.Pow(Math.Sin(R(lat2 - lat1) / 2), 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Pow(Math.Sin(R(lon2 - lon1) / 2), 2);
            // Math.Min keeps the Asin argument at most 1 when rounding pushes the root slightly
            // over. Worked number: points one degree of latitude apart give h near 7.615e-5 and a
            // root of 0.0087265, so 2 × 6371 × 0.0087266 ≈ 111.195 km. The result is rounded to
            // three decimals before the test formats it to two.
            return Math.Round(2 * 6371.0 * Math.Asin(Math.Min(1, Math.Sqrt(h))), 3);
        }

        void SaveDeal(string merchant)
        {
            phone.Tap("Star Deals");
            phone.Tap(merchant);
            phone.Tap("I want this Deal !");
        }

        [Fact]
        public void AllDealsListAndSearchWithEmptyState()
        {
            phone.Tap("Continue");
            phone.Tap("Star Deals");
            Assert.Equal(Deals.Select(Row), Rows);
            // A search with no match must both clear the list and show the empty-state message.
            phone.Type("searchEntry", "no such deal");
            Assert.Empty(Rows);
            Assert.Contains("No deals matching your search criteria, try other keyword or category", Screen);
        }

        [Fact]
        public void AllDealsCloseShowsAllAfterASearchAndHomeAfterTheFullList()
        {
            phone.Tap("Continue");
            phone.Tap("Star Deals");
            // The padding and upper case in the typed text check that the search is trimmed and
            // case-insensitive; the expected rows match "spa" in any of the four fields.
            phone.Type("searchEntry", " SPA ");
            Assert.Equal(Deals.Where(d => new[] { "name", "promotion_short_description", "promotion_description", "category" }
                .Any(k => ((string)d[k]).Contains("spa", StringComparison.OrdinalIgnoreCase))).Select(Row), Rows);
            phone.Tap("Show All Deals");
            Assert.Equal(Deals.Select(Row), Rows);
            phone.Tap("Back To Home Page");
            Assert.Contains($"web {Config.HOMEPAGE} :", Screen);
        }

        [Fact]
        public void DealDetailsShowTimeOutletsContactsAndSaveTheDeal()
        {
            SignIn();
            // Picks the first deal that has an outlet, a website and a contact number, so every
            // step below has something to tap.
            var deal = Deals.First(d => Outlets(d).Length > 0 && d["website"] != null && d["contact_no"] != null);
            var outlet = Outlets(deal)[0];
            phone.Tap("Star Deals");
            phone.Tap((string)deal["name"]);
            // A deal without its own end date falls back to the default end date in Data.
            // TimeSpan.Days truncates, so 2 days 23 hours shows as 2 day(s).
            var end = DateTime.Parse((string)(deal["end_date"] ?? Data["deal_defaults"]["end_date"]));
            Assert.Contains($"Time left: {(end - DateTime.Now).Days} day(s)", Screen);
            phone.Tap("Outlets");
            // Only the first two " | " parts of each outlet row, the name and the first address
            // line, are compared.
            Assert.Equal(Outlets(deal).Select(o => $"- *{o["name"]}* | {o["address1"]}"), Rows.Select(r => string.Join(" | ", r.Split(" | ").Take(2))));
            phone.Tap((string)outlet["name"]);
            Assert.Contains($"{outlet["name"]} ({outlet["address1"]}) at {(double)outlet["latitude"]:0.####},{(double)outlet["longitude"]:0.####}", Screen);
            // The two Backs leave the outlet map and then the outlet list, returning to the deal
            // details where the contact and website links are.
            phone.Back();
            phone.Back();
            phone.Tap($"Contact: {deal["contact_no"]}");
            Assert.Contains($"(Opened sms:{deal["contact_no"]})", Screen);
            phone.Tap($"Website: {deal["website"]}");
            Assert.Contains($"(Opened http://{deal["website"]}", Screen);
            phone.Tap("I want this Deal !");
            Assert.Contains("You just got a Star Deal, Enjoy !", Screen);
        }

        [Fact]
        public void DealsNearMeAskForLocationAndListByDistance()
        {
            phone.Tap("Continue");
            phone.Tap("Star Deals");
            phone.Tap("Near Me");
            // Denying permission shows an alert and leaves the All Deals list in place. The second
            // Near Me first explains the request before the permission prompt, then reports that
            // GPS is off and opens location settings.
            phone.Tap("Deny");
            Assert.Contains("GPS Permission is denied", Alert);
            phone.Tap("OK");
            Assert.Contains("*All Deals*", Screen);
            phone.Tap("Near Me");
            Assert.Contains("We would like to use your location", Alert);
            phone.Tap("OK");
            phone.Tap("Allow");
            Assert.Contains("GPS is not turned on", Alert);
            phone.Tap("OK");
            Assert.Contains("(Location settings)", Screen);
            // Placing the phone on the last deal's first outlet gives that deal a distance of 0.
            var here = Outlets(Deals.Last())[0];
            double lat = (double)here["latitude"], lon = (double)here["longitude"];
            phone.SetGps(lat, lon);
            phone.Tap("Near Me");
            // Each deal's distance is that of its nearest outlet. A deal with no outlets gets
            // double.MaxValue and so falls outside the 20 km cutoff. The remaining deals are
            // sorted nearest first, and each row ends with its distance to two decimals.
            Assert.Equal(Deals.Select(d => (row: Row(d), km: Outlets(d).Select(o => Km(lat, lon, o)).DefaultIfEmpty(double.MaxValue).Min()))
                .Where(x => x.km <= 20).OrderBy(x => x.km).Select(x => $"{x.row} | {x.km:0.00} km"), Rows);
        }

        [Fact]
        public void FilterListsTheDealsOfACategoryInAState()
        {
            phone.Tap("Continue");
            phone.Tap("Star Deals");
            phone.Tap("Filter");
            phone.Tap("Beauty & Health");
            Assert.Contains("Choose states", Screen);
            phone.Tap("Selangor");
            phone.Tap("Search");
            Assert.Equal(Filtered("Beauty & Health", "Selangor"), Rows);
            Assert.Contains("[Show All Deals]", Screen);
        }

        [Theory]
        [InlineData("Dining", "Selangor|Johor", "Selangor|Johor", "Selangor,Johor")]
        [InlineData("Dining", "Selangor|All", "All", "")]
        [InlineData("All", "Johor|Online|Selangor", "Selangor", "Selangor")]
        [InlineData("All", "Selangor|Johor|Selangor", "Johor", "Johor")]
        public void FilterStatesToggleAllAndOnlineAlone(string category, string taps, string bold, string remarks)
        {
            phone.Tap("Continue");
            phone.Tap("Star Deals");
            phone.Tap("Filter");
            phone.Tap(category);
            foreach (var state in taps.Split('|'))
                phone.Tap(state);
            // Selected choices show in bold as "- *Name*" rows, so only those rows are compared
            // with the expected selection.
            Assert.Equal(bold.Split('|').Select(s => $"- *{s}*"), Rows.Where(r => r.StartsWith("- *")));
            phone.Tap("Search");
            Assert.Equal(Filtered(category, remarks), Rows);
        }

        /// <summary>
        /// The cases: 48 h 30 min left shows whole days as 2 day(s), 90 minutes shows whole hours
        /// as 1 hours, and 45.5 minutes shows truncated minutes as 45 minutes.
        /// </summary>
        [Theory]
        [InlineData(48 * 60 + 30, "2 day(s)")]
        [InlineData(90, "1 hours")]
        [InlineData(45.5, "45 minutes")]
        public void DealDetailsShowTimeLeft(double minutes, string left)
        {
            // The page is built directly, with an expiry relative to now and an empty outlet list,
            // without going through the deal list.
            phone.Run(() => Application.Current.MainPage = new NavigationPage(new DealDetailsPage(
                new StarDeal { Merchant = "Test", ExpiryDate = DateTime.Now.AddMinutes(minutes), Locations = new List<MerchantLocation>() })));
            Assert.Contains("Time left: " + left, Screen);
        }

        [Fact]
        public void DistanceIsTheNearestOutletThatHasOne()
        {
            // A location without Distance is ignored, so the nearer of 3.456 and 1.234 wins and
            // shows as "1.23 km". With no distances at all, the text is empty.
            var deal = new StarDeal { Locations = new List<MerchantLocation> { new MerchantLocation(), new MerchantLocation { Distance = 3.456 }, new MerchantLocation { Distance = 1.234 } } };
            Assert.Equal("1.23 km", deal.Distance);
            deal.Locations.RemoveAll(l => l.Distance.HasValue);
            Assert.Equal("", deal.Distance);
        }

        [Fact]
        public void MyDealsRedeemAVoucher()
        {
            SignIn();
            var deal = Deals[2];
            // The expected code is "SD", then the deal id padded to three digits (id 7 gives
            // SD007), then the member id, then 1001.
            var voucher = $"SD{(int)deal["id"]:D3}{Member(Aisyah)["id"]}1001";
            SaveDeal((string)deal["name"]);
            phone.Tap("Go To My Deals");
            Assert.Equal(new[] { Row(deal) }, Rows);
            phone.Tap((string)deal["name"]);
            phone.Tap("Redeem");
            Assert.Contains($"barcode QR_CODE {voucher}", Screen);
            // The same voucher switches from a QR code to a Code 128 barcode.
            phone.Tap("QR Code / Barcode");
            Assert.Contains($"barcode CODE_128 {voucher}", Screen);
            phone.Tap("Redeem");
            Assert.Contains("Redeem this voucher now? It can only be redeemed once.", Screen);
            phone.Tap("Proceed");
            Assert.Contains("You just redeem a Star Deal, Enjoy !", Screen);
            phone.Tap("My Deals");
            // A redeemed voucher no longer appears under My Deals.
            Assert.Empty(Rows);
        }

        [Fact]
        public void SecondDownloadOfADealIsRefused()
        {
            SignIn();
            SaveDeal((string)Deals[0]["name"]);
            // Back returns from the confirmation to the deal details, where a second save is
            // refused with an alert.
            phone.Back();
            phone.Tap("I want this Deal !");
            Assert.Contains("You have already downloaded this deal", Alert);
        }

        [Fact]
        public void RedeemingAVoucherTwiceIsRefused()
        {
            SignIn();
            SaveDeal((string)Deals[0]["name"]);
            phone.Tap("Go To My Deals");
            phone.Tap((string)Deals[0]["name"]);
            phone.Tap("Redeem");
            phone.Tap("Redeem");
            phone.Tap("Proceed");
            // After the first redemption, going back and confirming again must be refused rather
            // than redeem the voucher a second time.
            phone.Back();
            phone.Tap("Redeem");
            phone.Tap("Proceed");
            Assert.Contains("This voucher has already been redeemed", Alert);
        }
    }
}
