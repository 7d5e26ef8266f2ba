/*
 * Shows deals near the device each time the page appears. It checks location permission and asks
 * for it when needed, reads a position (the last known one, or a fresh medium-accuracy fix within
 * 20 seconds), sends the latitude and longitude to the nearMeList endpoint and binds the returned
 * deals. Denied permission, a location failure or a refusal to open location settings shows an
 * alert and hands control back through topBar.OnTab1. API failures only show an alert. Tapping a
 * deal opens its details page.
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
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenroFen.StarDeals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DealsNearMePage : BasePage
    {        
        public DealsNearMePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The whole permission, location and fetch chain runs again on every appearance, for
        /// example after coming back from a details page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await GetLocation();
        }

        async Task GetLocation()
        {
            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                // The explanation alert is shown before the system request, only when the platform
                // says a rationale should be given.
                if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location))
                {
                    await Application.Current.MainPage.DisplayAlert("We would like to use your location", "Your location is used to show revelant deals near you", "OK");
                }

                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                // If the results hold no Location entry, status keeps its earlier value, which is
                // not Granted, and the check below stops.
                if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Location))
                    status = results[Plugin.Permissions.Abstractions.Permission.Location];
            }

            // Without permission the page alerts, goes back through OnTab1 and skips InitData.
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                await Application.Current.MainPage.DisplayAlert("GPS Permission is denied", "To show nearby deals, please allow Elredex app to access location in phone settings", "OK");
                topBar.OnTab1 (this, null);
                return;
            }

            await InitData();
        }

        async Task InitData()
        {
            // Declared outside the try so the fetch block below can use it. It stays null when
            // location services are off, and then the fetch block skips the request.
            Location location = null;
            try
            {
                UserDialogs.Instance.ShowLoading();

                // The cached position is tried first. A new fix is requested only when no cached
                // one exists.
                location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(20));
                    location = await Geolocation.GetLocationAsync(request);
                }
            }
            catch (FeatureNotEnabledException ex)
            {
                Console.WriteLine(ex.Message);
                // The alert returns true for "OK", which opens the location settings. This path
                // does not return, so execution reaches the second block with location null and
                // only shows and hides the loading indicator.
                var openSettings = await Application.Current.MainPage.DisplayAlert("GPS is not turned on", "We need your location to show revelant deals near you", "OK", "Not Now");
                if (openSettings)
                    DependencyService.Get<INative>().OpenLocationSettings();
                else
                    topBar.OnTab1(this, null);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Unable to get location", ex.Message, "OK");
                topBar.OnTab1 (this, null);
                return;
            }
            finally
            {
                // Runs even when the catch above returns, so the loading indicator is always
                // dismissed.
                UserDialogs.Instance.HideLoading();
            }

            try
            {
                UserDialogs.Instance.ShowLoading();

                if (location != null)
                {
                    // SetQueryParams adds Latitude and Longitude as query parameters to the
                    // nearMeList path. Remove drops any parameter whose value is null.
                    string url = "https://www.deals.example" + "/mapi/StarDeal".AppendPathSegment("nearMeList")
                                                .SetQueryParams (new { Latitude = location.Latitude, Longitude = location.Longitude }, Flurl.NullValueHandling.Remove);
                    var result = await url.GetJsonAsync<ApiResponse>();
                    // Status 0 is turned into an exception carrying the server message, which the
                    // catch below shows as an alert.
                    if (result.Status == 0)
                        throw new Exception(result.Message);

                    // Data is untyped, so its JSON text is parsed a second time into the list of
                    // deals.
                    var data = JsonConvert.DeserializeObject<List<StarDeal>>(result.Data.ToString());
                    allDealsListView.ItemsSource = data;
                    // An empty result shows the empty layout at a height of 360, and any other
                    // result collapses it to 0.
                    emptyLayout.IsVisible = !data.Any();
                    emptyLayout.HeightRequest = emptyLayout.IsVisible ? 360 : 0;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Unable to get nearby deals", ex.Message, "OK");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // Selection is cleared first so the row is not left highlighted when the user comes
            // back.
            allDealsListView.SelectedItem = null;
            Navigation.PushAsync(new DealDetailsPage(e.Item as StarDeal));
        }

        void OnClose(object sender, System.EventArgs e)
        {
            topBar.OnTab1 (this, null);
        }
    }
}
