/*
 * Lists a deal's merchant locations and opens a map page for the tapped one. Before binding, each
 * location's business hours and contact number are copied into labelled display strings.
 */
using RenroFen.Model;
using Xamarin.Forms;

namespace RenroFen.StarDeals
{
    public partial class DealLocationListPage : ContentPage
    {
        public DealLocationListPage(StarDeal deal)
        {
            InitializeComponent();

            // The formatted strings are written onto the deal's own location objects, so opening
            // the page again rebuilds the same text.
            foreach (var location in deal.Locations)
            {
                location.FormattedBusinessHours = $"Business Hour: {location.BusinessHours}";
                location.FormattedContactNo = $"Contact No: {location.ContactNo}";
            }

            dealLocationListView.ItemsSource = deal.Locations;
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            dealLocationListView.SelectedItem = null;
            var dealLocationMapPage = new MerchantLocationMapPage(e.Item as MerchantLocation);
            this.Navigation.PushAsync(dealLocationMapPage);
        }
    }
}
