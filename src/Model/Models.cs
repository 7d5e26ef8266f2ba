/*
 * Plain data classes that Newtonsoft.Json fills from the deals API, each property mapped to its
 * API field name through JsonProperty. A few properties have no mapping and are only computed or
 * set by app code, such as a deal's nearest distance and its redemption period text. ApiResponse
 * is the common envelope: callers check Status, then parse Data again into the concrete type they
 * expect. StarDealCategory is not an API type. It is a bindable list item that raises
 * PropertyChanged when its font or colour changes, so tapped rows restyle in place. Voucher reuses
 * every StarDeal mapping and adds its download details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace RenroFen.Model
{
    public class ImageModel
    {
        [JsonProperty("image")]
        public string Src { get; set; }
        [JsonProperty("url")]
        public string Target { get; set; }
    }

    public class StarDeal
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("category")]
        public string Category { get; set; }
        [JsonProperty("name")]
        public string Merchant { get; set; }
        [JsonProperty("promotion_short_description")]
        public string Title { get; set; }
        [JsonProperty("promotion_description")]
        public string Description { get; set; }
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
        [JsonProperty("image")]
        public string ImageSrc { get; set; }
        [JsonProperty("online")]
        public bool Online { get; set; }
        [JsonProperty("location_option")]
        public string LocationType { get; set; }
        [JsonProperty("location_description")]
        public string LocationDescription { get; set; }
        [JsonProperty("locations")]
        public List<MerchantLocation> Locations { get; set; }
        [JsonProperty("start_date")]
        public DateTime StartDate { get; set; }
        [JsonProperty("end_date")]
        public DateTime ExpiryDate { get; set; }
        [JsonProperty("redeem_start_date")]
        public DateTime RedeemStartDate { get; set; }
        [JsonProperty("redeem_end_date")]
        public DateTime RedeemEndDate { get; set; }
        [JsonProperty("terms")]
        public string TnC { get; set; }
        [JsonProperty("contact_no")]
        public string ContactNo { get; set; }
        [JsonProperty("website")]
        public string Website { get; set; }

        /// <summary>
        /// Unlike the mapped fields above, this has no JsonProperty attribute.
        /// </summary>
        public string TimeLeft { get; set; }
        /// <summary>
        /// Returns the smallest non-null Distance among Locations, in kilometres with two decimals,
        /// or an empty string when no location has one. Example: distances null, 3.456 and 1.2 give
        /// "1.20 km".
        /// </summary>
        public string Distance
        {
            get
            {
                string distance = string.Empty;
                if (Locations.Any(loc => loc.Distance.HasValue))
                {
                    var location = Locations.Where(loc => loc.Distance.HasValue).OrderBy(loc => loc.Distance).FirstOrDefault();
                    distance = $"{location.Distance.Value:0.00} km";
                }

                return distance;
            }
        }

        /// <summary>
        /// ToShortDateString follows the current culture, so the date order in this text depends on
        /// the device settings.
        /// </summary>
        public string RedemptionPeriod => $"{RedeemStartDate.ToShortDateString()} - {RedeemEndDate.ToShortDateString()}";
    }

    public class MerchantLocation
    {
        [JsonProperty("star_deal_id")]
        public int StarDealId { get; set; }
        [JsonProperty("name")]
        public string ShopName { get; set; }
        [JsonProperty("address1")]
        public string Address1 { get; set; }
        [JsonProperty("address2")]
        public string Address2 { get; set; }
        [JsonProperty("address3")]
        public string Address3 { get; set; }
        [JsonProperty("postcode")]
        public string Postcode { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        [JsonProperty("state")]
        public string State { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("contact_no")]
        public string ContactNo { get; set; }
        [JsonProperty("business_hour")]
        public string BusinessHours { get; set; }
        [JsonProperty("latitude")]
        public double Latitude { get; set; }
        [JsonProperty("longitude")]
        public double Longitude { get; set; }
        /// <summary>
        /// Nullable because the API may leave it out. StarDeal.Distance skips locations where it is
        /// null.
        /// </summary>
        [JsonProperty("distance")]
        public double? Distance { get; set; }

        /// <summary>
        /// These two display strings have no JSON mapping.
        /// </summary>
        public string FormattedBusinessHours { get; set; }
        public string FormattedContactNo { get; set; }
    }

    /// <summary>
    /// The filter page uses this type for both its category list and its state list. Key is the
    /// value that gets sent on, and Remarks collects the comma-joined keys of the states chosen for
    /// a category. The setters raise PropertyChanged only when the value actually changes.
    /// </summary>
    public class StarDealCategory : INotifyPropertyChanged
    {
        Color _textColor = Color.Black;
        FontAttributes _fontAttributes;
        public FontAttributes FontAttribute
        {
            get
            {
                return _fontAttributes;
            }
            set
            {
                if (!value.Equals(_fontAttributes))
                {
                    _fontAttributes = value;
                    OnPropertyChanged("FontAttribute");
                }
            }
        }

        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                if (!value.Equals(_textColor))
                {
                    _textColor = value;
                    OnPropertyChanged("TextColor");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; set; }
        public string Name { get; set; }
        public string Remarks { get; set; }

        /// <summary>
        /// Recomputed from Key on every read, so it follows any change to Key.
        /// </summary>
        public string ImageSrc
        {
            get
            {
                return $"http://contest.deals.example/stardeal/{Key}-full.png";
            }
        }

        /// <summary>
        /// Both setters pass the property name explicitly. The event fires only when a handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Status 0 is treated as a failure by the near-me page, which then shows Message. Data is left
    /// untyped so that each caller can turn it back into JSON text and deserialize the type it
    /// needs.
    /// </summary>
    public class ApiResponse
    {
        [JsonProperty("status")]
        public int Status { get; set; }
        [JsonProperty("data")]
        public object Data { get; set; }
        [JsonProperty("msg")]
        public string Message { get; set; }
    }

    /// <summary>
    /// Inherits every StarDeal field and mapping, and adds the download record and voucher number.
    /// </summary>
    public class Voucher : StarDeal
    {
        [JsonProperty("download_id")]
        public int DownloadId { get; set; }
        [JsonProperty("download_date")]
        public DateTime DownloadDate { get; set; }
        [JsonProperty("voucher_no")]
        public string VoucherNo { get; set; }

        public string FormattedExpiryDate { get; set; }
    }

    public class InboxMessage
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("content")]
        public string Content { get; set; }
        /// <summary>
        /// Kept as raw text, not parsed into a DateTime like the StarDeal dates.
        /// </summary>
        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }
        [JsonProperty("allow_delete")]
        public bool AllowDelete { get; set; }
        [JsonProperty("is_read")]
        public bool IsRead { get; set; }
    }
}
