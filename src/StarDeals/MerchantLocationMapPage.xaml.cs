/*
 * Shows one merchant location on a map. The page title is the shop name. On each appearance the
 * map centres on the shop's coordinates within a 1-mile radius and shows a single pin labelled
 * with the shop name and its first address line.
 */
using System;
using RenroFen.Model;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace RenroFen.StarDeals
{
    public partial class MerchantLocationMapPage : ContentPage
    {
        MerchantLocation shopLocation;

        public MerchantLocationMapPage(MerchantLocation shopLocation)
        {
            InitializeComponent();

            this.Title = shopLocation.ShopName;
            this.shopLocation = shopLocation;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var position = new Position(shopLocation.Latitude, shopLocation.Longitude);
            // The map span is measured in miles, while deal distances elsewhere are shown in
            // kilometres.
            shopMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(1)));
            var pin = new Pin
            {
                Type = PinType.Place,
                Position = position,
                Label = shopLocation.ShopName,
                Address = shopLocation.Address1
            };

            // This runs on every OnAppearing, so the pin of an earlier appearance is cleared first.
            shopMap.Pins.Clear();
            shopMap.Pins.Add(pin);
        }
    }
}
