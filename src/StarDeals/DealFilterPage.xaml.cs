/*
 * Runs a two-step deal filter. Tapping a category hides the category list and shows the state list
 * and the search button. Each state tap toggles that row between bold orange and plain black, and
 * adds or removes its key in the chosen category's Remarks as comma-separated text. "All" (empty
 * key) and "Online" each stand alone: picking either one clears every other choice. Search passes
 * the chosen category, Remarks included, to topBar.OnTab1. A category must be tapped before any
 * state, because the state handler writes to selectedCategory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using DLToolkit.Forms.Controls;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using RenroFen.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenroFen.StarDeals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DealFilterPage : BasePage
    {
        List<StarDealCategory> categories;
        /// <summary>
        /// An observable collection of the same item instances the view is bound to, so the styling
        /// changes made on tap show in the list.
        /// </summary>
        ObservableCollection<StarDealCategory> states;
        /// <summary>
        /// Set by the category tap and null until then. Every state tap and the search button read
        /// it.
        /// </summary>
        StarDealCategory selectedCategory;

        public DealFilterPage()
        {
            InitializeComponent();

            InitCategories();
            InitStates();
        }

        void InitCategories()
        {
            categories = new List<StarDealCategory>();
            // An empty Key marks "All". ResetSelectionIfNeeded finds this row by that empty key.
            categories.Add(new StarDealCategory { Key = "", Name = "All" });
            categories.Add(new StarDealCategory { Key = "automobile", Name = "Automobile" });
            // Some keys are lowercase words and others are the display text itself. Each key is
            // used exactly as written in Remarks and in ImageSrc.
            categories.Add(new StarDealCategory { Key = "Beauty & Health", Name = "Beauty & Health" });
            categories.Add(new StarDealCategory { Key = "dining", Name = "Dining" });
            categories.Add(new StarDealCategory { Key = "entertainment", Name = "Entertainment" });
            categories.Add(new StarDealCategory { Key = "education", Name = "Education" });
            categories.Add(new StarDealCategory { Key = "Electrical, Electronic & Gadgets", Name = "Electrical, Electronic & Gadgets" });
            categories.Add(new StarDealCategory { Key = "Home Furnishing & Decor", Name = "Home Furnishing & Decor" });
            categories.Add(new StarDealCategory { Key = "Medical & Pharmacy", Name = "Medical & Pharmacy" });
            categories.Add(new StarDealCategory { Key = "shopping", Name = "Shopping" });
            categories.Add(new StarDealCategory { Key = "Travel & Leisure", Name = "Travel & Leisure" });
            categories.Add(new StarDealCategory { Key = "variety", Name = "Variety" });
            categoryListView.FlowItemsSource = categories;
            // With the twelve entries added above, Count is 12, so emptyLayout is hidden and given
            // a height of 0.
            emptyLayout.IsVisible = categories.Count == 0;
            emptyLayout.HeightRequest = emptyLayout.IsVisible ? 360 : 0;
        }

        void InitStates()
        {
            states = new ObservableCollection<StarDealCategory>();
            states.Add(new StarDealCategory { Key = "", Name = "All" });
            states.Add(new StarDealCategory { Key = "Selangor", Name = "Selangor" });
            states.Add(new StarDealCategory { Key = "Kuala Lumpur", Name = "Kuala Lumpur" });
            states.Add(new StarDealCategory { Key = "Johor", Name = "Johor" });
            states.Add(new StarDealCategory { Key = "Kedah", Name = "Kedah" });
            states.Add(new StarDealCategory { Key = "Kelantan", Name = "Kelantan" });
            states.Add(new StarDealCategory { Key = "Labuan", Name = "Labuan" });
            states.Add(new StarDealCategory { Key = "Melaka", Name = "Melaka" });
            states.Add(new StarDealCategory { Key = "Negeri Sembilan", Name = "Negeri Sembilan" });
            states.Add(new StarDealCategory { Key = "Pahang", Name = "Pahang" });
            states.Add(new StarDealCategory { Key = "Pulau Pinang", Name = "Pulau Pinang" });
            states.Add(new StarDealCategory { Key = "Putrajaya", Name = "Putrajaya" });
            states.Add(new StarDealCategory { Key = "Sabah", Name = "Sabah" });
            states.Add(new StarDealCategory { Key = "Sarawak", Name = "Sarawak" });
            states.Add(new StarDealCategory { Key = "Terengganu", Name = "Terengganu" });
            // "online" is looked up by this exact key and is handled as an exclusive choice, like
            // "All".
            states.Add(new StarDealCategory { Key = "online", Name = "Online" });
            stateListView.FlowItemsSource = states;
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            selectedCategory = e.Item as StarDealCategory;

            // Clearing SelectedItem stops the tapped row from staying selected. The list is then
            // swapped for the state list.
            categoryListView.SelectedItem = null;
            categoryListView.IsVisible = false;
            stateListView.IsVisible = true;
            searchButton.IsVisible = true;
        }

        void Handle_StateTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var selectedState = e.Item as StarDealCategory;
            // The reset runs before the toggle below, so any clearing happens first and the tapped
            // row is flipped afterwards. Example: tapping a bold "All" clears every row and
            // Remarks, then the toggle makes "All" bold again, so it stays selected.
            ResetSelectionIfNeeded(selectedState);

            selectedState.FontAttribute = selectedState.FontAttribute == FontAttributes.None ? FontAttributes.Bold : FontAttributes.None;
            // The colour flips between black and the app resource "StarDealOrange". It stays in
            // step with the font flip because the reset always restores both together.
            selectedState.TextColor = selectedState.TextColor == Color.Black ? (Color)Application.Current.Resources["StarDealOrange"] : Color.Black;

            // Example: tap Selangor to get "Selangor," then "Selangor". Tap Johor to get
            // "Selangor,Johor," then "Selangor,Johor". Tap Selangor again to get ",Johor", which
            // the trim makes "Johor".
            if (selectedState.FontAttribute == FontAttributes.Bold)
            {
                if (!string.IsNullOrEmpty(selectedCategory.Remarks))
                    selectedCategory.Remarks += ",";
                selectedCategory.Remarks += $"{selectedState.Key},";
            }
            else
                selectedCategory.Remarks = selectedCategory.Remarks.Replace(selectedState.Key, "").Replace(",,", ",");

            // Each append leaves a trailing comma, and a removed first Key a leading one, so both
            // are trimmed after every tap.
            selectedCategory.Remarks = selectedCategory.Remarks.Trim(',');
        }

        /// <summary>
        /// The selected category goes to OnTab1 as the sender, carrying the chosen states in its
        /// Remarks.
        /// </summary>
        private void OnSearch(object sender, EventArgs e)
        {
            topBar.OnTab1 (selectedCategory, null);
        }

        /// <summary>
        /// Enforces the exclusive choices before each toggle. Picking a specific state unselects
        /// "All". A bold "Online" is always unselected and its key removed from Remarks. When the
        /// tapped row is "All" or "Online", every row is unselected and Remarks is emptied.
        /// Example: with Selangor and Johor chosen, tapping Online clears all three, and the toggle
        /// then sets Remarks to "online".
        /// </summary>
        void ResetSelectionIfNeeded(StarDealCategory selectedState)
        {
            var allItem = states.FirstOrDefault(s => s.Key == "");
            // The empty-key check lets a tap on "All" itself skip this block and go on to the full
            // reset below.
            if (allItem.FontAttribute == FontAttributes.Bold && !string.IsNullOrEmpty(selectedState.Key))
            {
                allItem.TextColor = Color.Black;
                allItem.FontAttribute = FontAttributes.None;
            }

            var online = states.FirstOrDefault(s => s.Key == "online");
            if (online.FontAttribute == FontAttributes.Bold)
            {
                online.TextColor = Color.Black;
                online.FontAttribute = FontAttributes.None;
                // "Online" is only ever chosen alone, so Remarks held just its key and this leaves
                // it empty.
                selectedCategory.Remarks = selectedCategory.Remarks.Replace(online.Key, "");
            }

            // A specific state keeps its other choices. Only "All" and "Online" go on to clear
            // everything.
            if (!string.IsNullOrEmpty(selectedState.Key) && selectedState.Key != "online")
                return;

            foreach (var item in states)
            {
                item.TextColor = Color.Black;
                item.FontAttribute = FontAttributes.None;
            }

            selectedCategory.Remarks = "";
        }
    }
}
