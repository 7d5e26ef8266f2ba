/*
 * Hosts a web view as the home screen, decides for each navigation whether the link opens in
 * another app, is rewritten or loads in place, and after each load syncs the bottom tab bar and
 * the side menu highlight with the URL. The same page holds overlays (the inbox list and two
 * campaign grids) that swap visibility with the web view, and Reset hides all of them before one
 * is shown. Toolbar buttons, added only inside date windows, open campaign overlays that fetch
 * data over HTTP and fill labels. Login state, ids and the once-per-year flags are shared through
 * Config.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenroFen.Inbox;
using RenroFen.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Flurl;
using Flurl.Http;
using Rg.Plugins.Popup.Services;

namespace RenroFen
{
	public partial class HomePage : BasePage
	{
		/// <summary>
		/// Carousel items from the most recent slider request; GetCampaignSliders and ShowContest
		/// both overwrite it.
		/// </summary>
		private List<ImageModel> sliders;

		/// <summary>
		/// URL of the latest Navigating event, compared in OnNavigated on iOS to skip Navigated
		/// events for any other URL.
		/// </summary>
		private string destination;

		public HomePage (string url, string title, bool showToolbar = false)
		{
			// The shared selected tab is set to Home before the XAML is loaded.
			BottomTabBar.SelectedTab = Config.Tabs.Home;

			InitializeComponent ();
			homeWebView.Source = url;

			ShowHideToolbar (showToolbar);
		}

		public HomePage (HtmlWebViewSource html, string title, bool showToolbar = false)
		{
			BottomTabBar.SelectedTab = Config.Tabs.Home;

			InitializeComponent ();
			homeWebView.Source = html;

			ShowHideToolbar (showToolbar);
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			if (Device.RuntimePlatform == Device.iOS) {
				NavigationPage.SetTitleIconImageSource (this, "logo_green_small");
			}
			DependencyService.Get<INative> ().ShowToolbarIcon (true);

			if (inboxListView.IsVisible)
				ShowInbox (this, null);
		}

		/// <summary>
		/// Back pages through the web view history first and only falls back to the default
		/// handling when there is no history left.
		/// </summary>
		protected override bool OnBackButtonPressed ()
		{
			if (GoBack ()) {
				return true;
			}
			return base.OnBackButtonPressed ();
		}

		/// <summary>
		/// Closes whichever way this page was shown: a modal is popped if any is open, otherwise
		/// the navigation stack is popped.
		/// </summary>
		void OnCancel(object sender, EventArgs args)
		{
			if (Navigation.ModalStack.Count > 0) {
				Navigation.PopModalAsync ();
			} else {
				Navigation.PopAsync ();
			}
		}

		/// <summary>
		/// Runs before each web view load and either cancels it and routes the URL elsewhere, or
		/// lets it load and updates the tabs. The first matching rule wins, so the order of the
		/// checks matters.
		/// </summary>
		async void OnNavigating(object sender, WebNavigatingEventArgs e)
		{
			if(!DependencyService.Get<INative> ().NetworkReachable) {
				await DisplayAlert ("Internet Connectivity", "Please check your device internet connectivity and try again later", "OK");
				return;
			}

			// The loading spinner stays up until OnNavigated, or one of the branches below, hides
			// it.
			UserDialogs.Instance.ShowLoading (null, MaskType.Gradient);
			Console.WriteLine (e.Url);
			destination = e.Url;
				
			// Raw HTML sources skip every URL rule below. On Android the handler waits five
			// seconds and then calls OnNavigated itself with Success, which hides the spinner.
			if (((WebView)sender).Source.GetType () == typeof(HtmlWebViewSource)) {
				if (Device.RuntimePlatform == Device.Android) {
					await Task.Delay (TimeSpan.FromSeconds (5));
					OnNavigated (sender, new WebNavigatedEventArgs (e.NavigationEvent, e.Source, e.Url, WebNavigationResult.Success));
				}
				return;
			}

			// Links containing a fragment hide the spinner at once, but they still pass through
			// the rules that follow.
			if (e.Url.Contains ("#")) {
				UserDialogs.Instance.HideLoading ();
			}
			// sms, tel and waze links, and any URL that matches none of the site, video, social or
			// share markers, go to the OS. A failure to open one is reported by naming the missing
			// app.
			if (e.Url.Contains ("sms:") || e.Url.Contains ("tel:") || e.Url.Contains ("waze:") || (!e.Url.Contains ("elredex") && !e.Url.Contains ("youtube") && !e.Url.Contains ("facebook") && !e.Url.Contains("share?"))) {
				try {
					Device.OpenUri (new Uri (e.Url));
					UserDialogs.Instance.HideLoading ();
					e.Cancel = true;
				} catch (Exception) {
					string app = "";
					if (e.Url.Contains ("sms:")) {
						app = "SMS";
					} else if (e.Url.Contains ("tel:")) {
						app = "Phone Call";
					} else if (e.Url.Contains ("waze:")) {
						app = "Waze";
					}
					e.Cancel = true;
					await DisplayAlert ("", string.Format ("You phone does not have {0} app", app), "OK");
				}
				return;					
			}

			// PDFs that are not local files are shown on Android through the bundled pdf.js
			// viewer, with the remote address passed in its file query parameter. Other platforms
			// let the web view load the PDF itself.
			if (e.Url.Contains (".pdf") && !e.Url.StartsWith ("file:")) {
				if (Device.RuntimePlatform == Device.Android) {
					string toGo = "http://pdfarchive.example:8008/" + e.Url;
					toGo = string.Format ("file:///android_asset/pdfjs/web/viewer.html?file={0}", toGo);
					
					e.Cancel = true;
					homeWebView.Source = toGo;
				}
				return;
			}

			// New site home page redirect to old home page 
			if (e.Url.Equals ("https://www.elredex.example/")) {
				e.Cancel = true;
				homeWebView.Source = Config.HOMEPAGE;
				return;
			} 

			// Site URLs outside the app section are rewritten to add /app after the host, so a
			// path such as /news loads /app/news. URLs with apps-, contest or /app in them pass
			// through unchanged.
			if (e.Url.Contains("https://www.elredex.example") && !e.Url.Contains("/app") && !e.Url.Contains("apps-") && !e.Url.Contains("contest")) {
				e.Cancel = true;
				homeWebView.Source = e.Url.Replace ("https://www.elredex.example", "https://www.elredex.example/app");
				return;
			}
			SetSelectedTabAndMenu (e.Url);
		}

		/// <summary>
		/// Hides the spinner, then acts only on pages of the app's own site.
		/// </summary>
		void OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			UserDialogs.Instance.HideLoading ();
			if (!e.Url.Contains ("https://www.elredex.example")) {
				return;
			}
			Console.WriteLine ("Navigated " + e.Url);
			if (Device.RuntimePlatform == Device.iOS && e.Url != destination) {
				return;
			}

			// A member page other than login, register or forgot, reached while no username is
			// stored, is taken as a fresh login. The page waits 1.5 seconds, shows the barcode
			// popup, records the login and adds the reward buttons.
			if (e.Url.Contains ("member-") && !(e.Url.Contains ("login") || e.Url.Contains ("register") || e.Url.Contains("forgot"))) {
				if (string.IsNullOrEmpty (Config.Username)) {
					System.Threading.Thread.Sleep (1500);
					PopupNavigation.Instance.PushAsync (new BarcodePage (false));
					Config.HasLoginBefore = true;
					ShowRewardToolbarButton ();
				}

				// The profile tab is cleared here, but SetSelectedTabAndMenu right after sets it
				// again for member pages that resolve to the Me tab.
				bottomTabBar.SetProfileTab (false);
			}
			SetSelectedTabAndMenu (e.Url);
		}
		
		void OnBack(object sender, EventArgs e)
		{
			GoBack ();
		}
			
		/// <summary>
		/// Leaves the inbox and shows the web view again.
		/// </summary>
		void OnBackToHomePage(object sender, EventArgs e)
		{
			inboxListView.IsVisible = false;
			homeWebView.IsVisible = true;
		}

		public void SetURL(string url)
		{
			homeWebView.Source = url;
		}

		private void ShowHideToolbar(bool showToolbar) {
			toolbarLayout.IsVisible = showToolbar;
			titleLabel.Text = Title;

			ShowRewardToolbarButton ();
		}

		/// <summary>
		/// Builds the seasonal toolbar buttons and then starts the popup notification fetch.
		/// </summary>
		private void ShowRewardToolbarButton () {			
			// Once more than two items exist the method returns, which stops duplicate buttons
			// when it runs again after login. The notification fetch is skipped in that case too.
			if (ToolbarItems.Count > 2) {
				return;
			}

			//Reward button
			if (DateTime.Now.Month >= 11 || DateTime.Now.Month < 3) {
				if (DateTime.Now.Month != 2 || DateTime.Now.Day < 16) {
					ToolbarItem reward = new ToolbarItem { Icon = "reward", Text = "Rewards", Priority = 0 };
					reward.Command = new Command (ShowReward);
					ToolbarItems.Add (reward);
					// The first item gets priority 1, so it no longer shares priority 0 with the
					// new button.
					ToolbarItems[0].Priority = 1;
				}
			}

			// The contest button is added only inside a fixed date window.
			if (DateTime.Now >= new DateTime (2019, 2, 28) && DateTime.Now < new DateTime (2019, 5, 13)) {
				ToolbarItem contest = new ToolbarItem { Icon = "umbrella", Text = "Contest", Priority = 0 };
				contest.Command = new Command (ShowContest);
				ToolbarItems.Add (contest);
				ToolbarItems [0].Priority = 1;
			}

			ShowPopupNotification ();
		}

		private bool GoBack() {
			if (homeWebView.CanGoBack) {
				homeWebView.GoBack ();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Logs out, reloads the configured home page and resets the tabs to Home with the profile
		/// tab off.
		/// </summary>
		public void DoLogout() {
			Logout ();
			SetURL (Config.HOMEPAGE);
			BottomTabBar.SelectedTab = Config.Tabs.Home;
			bottomTabBar.SetProfileTab (false);
		}

		/// <summary>
		/// Syncs the UI with a URL. Any open overlay is closed, the side menu item whose TargetUrl
		/// matches exactly is highlighted, and a tab is chosen. The code assumes the main page is a
		/// RootPage whose Master is a MenuPage.
		/// </summary>
		public void SetSelectedTabAndMenu(string url)
		{
			if (campaignGridView1.IsVisible || campaignGridView2.IsVisible || inboxListView.IsVisible) {
				Reset ();
				homeWebView.IsVisible = true;
			}
	
			Config.Tabs selected = Config.Tabs.Home;

			var root = Application.Current.MainPage as RootPage;
			var menuPage = root.Master as MenuPage;
			MenuItem menuItem = menuPage.menuList.FirstOrDefault (m => m.TargetUrl != null && m.TargetUrl.Equals(url));
			if (menuItem != null) {
				// Items currently highlighted are found by their primary-colour text and cleared,
				// so only the matched item stays highlighted.
				var selectedMenus = menuPage.menuList.Where (m => m.TextColor == (Color)Application.Current.Resources ["PrimaryColor"]);
				foreach (var selectedMenu in selectedMenus) {
					selectedMenu.SetColors (false);
				}
				menuItem.SetColors (true);
			}

			// The tab checks run in order and a later match overrides an earlier one; any URL that
			// matches none of them falls back to Home.
			if (url.Equals (Config.URL_LOGIN) || url.Equals (Config.URL_REGISTER) || url.Equals (Config.URL_ACTIVATE) || (url.Contains ("member-") && !(url.Contains ("login") || url.Contains ("register")))) {
				selected = Config.Tabs.Me;
			}

			if (url == Config.HOMEPAGE) {
				selected = Config.Tabs.Home;
			}

			if (url == Config.URL_WHATSON) {
				selected = Config.Tabs.WhatsOn;
			}

			if (url == Config.URL_PARTNER) {
				selected = Config.Tabs.Partner;
			}

			BottomTabBar.SelectedTab = selected;
			bottomTabBar.SetProfileTab (selected == Config.Tabs.Me);
		}

		async void ShowBarcode(object sender, System.EventArgs e)
		{
			await PopupNavigation.Instance.PushAsync (new BarcodePage (true));
		}

		/// <summary>
		/// Loads the inbox overlay. Without a username the welcome page is shown as a modal
		/// instead.
		/// </summary>
		async void ShowInbox(object sender, EventArgs e) {
			if (string.IsNullOrEmpty (Config.Username)) {
				await Navigation.PushModalAsync (new WelcomePage (true));
				return;
			}
			try {
				UserDialogs.Instance.ShowLoading ();
				// The old list is cleared before the request, so an error leaves nothing stale on
				// screen.
				inboxListView.ItemsSource = null;

				// The access token is a signature over member_id, and Flurl drops any query
				// parameter whose value is null.
				var response = await "https://www.elredex.example".AppendPathSegment("mapi/Notification")
						.AppendPathSegment("listAll")
						.SetQueryParams(new {
							MemberId = Config.UserId,
							Filter = "Inbox",
							AccessToken = GenerateSignature(string.Format("member_id={0}", Config.UserId), true)
						}, Flurl.NullValueHandling.Remove)
						.GetJsonAsync<ApiResponse>();
				// The empty placeholder is shown by default. It is hidden only when a status-1
				// response returns one or more messages.
				inboxEmptyLayout.IsVisible = true;
				inboxEmptyLayout.HeightRequest = 360;
				
				if (response.Status == 1) {					
					var messages = JsonConvert.DeserializeObject<List<InboxMessage>>(response.Data.ToString());
					// The unread count shared through RootPage is recomputed from this response.
					RootPage.TotalUnreadMessage = messages.Count(m => !m.IsRead);
					inboxListView.ItemsSource = messages;
					inboxEmptyLayout.IsVisible = !messages.Any();
					inboxEmptyLayout.HeightRequest = inboxEmptyLayout.IsVisible ? 360 : 0;
				}
				// Reset hides every view, including the web view, so the inbox is the only one
				// left visible.
				Reset ();
				inboxListView.IsVisible = true;
			} catch (Exception ex) {
				inboxEmptyLayout.IsVisible = true;
				inboxEmptyLayout.HeightRequest = 360;
				HandleException (ex, "Oops, something went wrong");
			}
			finally {
				UserDialogs.Instance.HideLoading ();
			}

		}

		/// <summary>
		/// Fetches messages filtered as popup visuals for a logged-in member and shows each one as
		/// a popup.
		/// </summary>
		private async Task ShowPopupNotification()
		{
			if (string.IsNullOrEmpty (Config.Username)) {
				return;
			}

			try
			{
				Url requestUrl = "https://www.elredex.example".AppendPathSegment("mapi/Notification")
					.AppendPathSegment("listAll")
					.SetQueryParams(new
					{
						MemberId = Config.UserId,
						Filter = "Popup Visual",
						AccessToken = GenerateSignature(string.Format("member_id={0}", Config.UserId), true)
					}, Flurl.NullValueHandling.Remove);

				var response = await requestUrl.GetJsonAsync<ApiResponse>();
				if (response.Status == 1)
				{
					var messages = JsonConvert.DeserializeObject<List<InboxMessage>>(response.Data.ToString());
					if (messages != null && messages.Count > 0)
					{
						foreach (var message in messages)
						{
							// Each timer fires once, since the callback returns false. All of them
							// start in the same loop, so the popups open about one second later,
							// stacked.
							Device.StartTimer(TimeSpan.FromSeconds(1), () =>
							{
								PopupNavigation.Instance.PushAsync(new NotificationPopupPage(message));
								return false;
							});
						}
					}
				}
			}
			catch (Exception e)
			{
				HandleException(e, "Oops, something went wrong");
			}
		}

		/// <summary>
		/// Signed-out users get the welcome page; signed-in users get the year-end campaign
		/// overlay, which closes instead if it is already open.
		/// </summary>
		private async void ShowReward(object sender) {
			if (string.IsNullOrEmpty (Config.Username)) {
				await Navigation.PushModalAsync (new WelcomePage (true));
				return;
			}

			GetCampaignSliders ();
		}

		/// <summary>
		/// Toggles the contest overlay, loading its sliders, theme and spending figures when
		/// opening it.
		/// </summary>
		private async void ShowContest(object sender) {
			if (string.IsNullOrEmpty (Config.Username)) {
				await Navigation.PushModalAsync (new WelcomePage (true));
				return;
			}

			try {
				if (campaignGridView1.IsVisible || campaignGridView2.IsVisible) {
					campaignGridView1.IsVisible = false;
					campaignGridView2.IsVisible = false;
					homeWebView.IsVisible = true;
					return;
				}

				if (string.IsNullOrEmpty (Config.Username)) {
					await Navigation.PushModalAsync (new WelcomePage (true));
					await PopupNavigation.Instance.PopAsync (true);
					return;
				}

				homeWebView.IsVisible = false;

				UserDialogs.Instance.ShowLoading ();
				// A read flag whose stored year is 0 is cleared, so the intro grid shows again.
				if (Config.HasReadPopup && Config.HasReadPopupYear == 0) {
					Config.HasReadPopup = false;
				}
            
				int year = DateTime.Now.Year;
            
				// The intro grid shows on the first visit in each calendar year, and the detail
				// grid shows on later visits that year.
				if (Config.HasReadPopup && Config.HasReadPopupYear == year) {
					campaignGridView2.IsVisible = true;
				} else {
					campaignGridView1.IsVisible = true;
					Config.HasReadPopup = true;
					Config.HasReadPopupYear = year;
				}

				var url = "http://contest.elredex.example/campaign/sliders";
				var response = await url.GetStringAsync ();
				var result = JsonConvert.DeserializeObject<JObject> (response);
				if (result ["status"].ToString () == "1") {
					sliders = JsonConvert.DeserializeObject<List<ImageModel>> (result ["data"].ToString ());
					campaignCarousel.ItemsSource = sliders;
				}

				url = "http://contest.elredex.example/campaign";
				response = await url.GetStringAsync ();
				result = JsonConvert.DeserializeObject<JObject> (response);
				// Background image and label colour come from the campaign response. A missing key
				// throws, and the outer catch then shows the unavailable alert.
				campaignBackgroundImage.Source = result ["backgroundImage"].ToString ();
				journalLabel.TextColor = Color.FromHex(result ["textColor"].ToString());

				string key = GenerateSignature (Config.CardNumber, true);

				url = "https://www.elredex.example".AppendPathSegment ("a/MobileAppApi/getCampaignSpending").
							SetQueryParams (new {
								member_id = Config.CardNumber,
								key = key
							}, Flurl.NullValueHandling.Remove);
				response = await url.GetStringAsync ();
				JObject resultObj;

				// If the body does not parse as JSON, any text before the first brace is cut off
				// and the body is parsed again. A body with no brace makes Substring throw, which
				// ends in the outer alert.
				try {
					resultObj = JsonConvert.DeserializeObject<JObject> (response);
				} catch (Exception) {
					response = response.Substring (response.IndexOf ('{'));
					resultObj = JsonConvert.DeserializeObject<JObject> (response);
				}			

				// This endpoint signals success with status OK, while the slider endpoints use
				// "1".
				if (resultObj ["status"].ToString () == "OK") {
					JObject data = JsonConvert.DeserializeObject<JObject> (resultObj ["data"].ToString ());
					journalLabel.Text = string.Format ("Redeemable umbrella: {0}", data ["eligible_qty"]);
					cumulativeSpendLabel.Text = string.Format ("Your cumulative spend: RM{0}", data ["cumulative_spend"]);
					redeemedLabel.Text = string.Format ("You have redeemed: {0}", data ["redeemed_qty"]);
					DateTime lastUpdated = DateTime.Parse (data ["last_updated"].ToString ());
					lastUpdatedLabel.Text = string.Format ("(as at {0})", lastUpdated.ToString ("dd MMMMM yyyy"));
				}
			} catch (Exception) {
				await DisplayAlert ("", "Sorry, rewards not available at the moment, please try again later", "OK");
			} finally {
				UserDialogs.Instance.HideLoading ();
			}	
		}

		/// <summary>
		/// Opens the year-end campaign overlay, or closes it if either grid is already visible,
		/// which is why OnClose can simply call it.
		/// </summary>
		private async void GetCampaignSliders() {
			try {
				if (campaignGridView1.IsVisible || campaignGridView2.IsVisible) {
					Reset ();
					homeWebView.IsVisible = true;
					return;
				}

				if (string.IsNullOrEmpty (Config.Username)) {
					await Navigation.PushModalAsync (new WelcomePage (true));
					await PopupNavigation.Instance.PopAsync (true);
					return;
				}

				Reset ();

				UserDialogs.Instance.ShowLoading ();
				// From March on, a tutorial flag left over from an earlier year is cleared.
				if (DateTime.Now.Month > 2) {
					if (DateTime.Now.Year > Config.HasReadCampaignTutorialYear) {
						Config.HasReadCampaignTutorial = false;
					}
				}
				// The campaign year counts January and February as part of the previous year. For
				// example, a date in February of year Y maps to Y-1, and a date in March maps to
				// Y.
				int year = DateTime.Now.Month < 3 ? DateTime.Now.Year - 1 : DateTime.Now.Year;
				// The tutorial grid shows once per campaign year, and after that the detail grid
				// opens directly.
				if (Config.HasReadCampaignTutorial && Config.HasReadCampaignTutorialYear == year) {	
					campaignGridView2.IsVisible = true;
				} else {					
					campaignGridView1.IsVisible = true;
					Config.HasReadCampaignTutorial = true;
					Config.HasReadCampaignTutorialYear = year;
				}

				var url = "https://www.elredex.example/a/MobileAppApi/getYearEndCampaignSlider";
				var response = await url.GetStringAsync ();
				var result = JsonConvert.DeserializeObject<JObject> (response);
				if (result ["status"].ToString () == "1") {
					sliders = JsonConvert.DeserializeObject<List<ImageModel>> (result ["data"].ToString ());
					campaignCarousel.ItemsSource = sliders;
				}

				url = "http://contest.elredex.example/YearEndCampaign";
				response = await url.GetStringAsync ();
				result = JsonConvert.DeserializeObject<JObject> (response);
				campaignBackgroundImage.Source = result ["backgroundImage"].ToString ();
				journalLabel.TextColor = Color.FromHex(result ["textColor"].ToString());

				string key = GenerateSignature (Config.CardNumber, true);

				url = "https://www.elredex.example".AppendPathSegment ("a/MobileAppApi/getJournalSpending").
							SetQueryParams (new {
								member_id = Config.CardNumber,
								key = key
							}, Flurl.NullValueHandling.Remove);
				response = await url.GetStringAsync ();
				JObject resultObj;

				try {
					resultObj = JsonConvert.DeserializeObject<JObject> (response);
				} catch (Exception) {
					response = response.Substring (response.IndexOf ('{'));
					resultObj = JsonConvert.DeserializeObject<JObject> (response);
				}			

				// Same recovery as in ShowContest. This endpoint reports success with status "1"
				// and adds a balance figure.
				if (resultObj ["status"].ToString () == "1") {
					JObject data = JsonConvert.DeserializeObject<JObject> (resultObj ["data"].ToString ());
					journalLabel.Text = string.Format ("Redeemable Journal as: {0}", data ["redeemable_journal"]);
					cumulativeSpendLabel.Text = string.Format ("Your cumulative spend: RM{0}", data ["cumulative_spend"]);
					redeemedLabel.Text = string.Format ("You have redeemed: {0}", data ["redeemed"]);
					balanceLabel.Text = string.Format ("Your balance: RM{0}", data ["balance"]);
					DateTime lastUpdated = DateTime.Parse (data ["last_updated"].ToString ());
					lastUpdatedLabel.Text = string.Format ("(as at {0})", lastUpdated.ToString ("dd MMMMM yyyy"));
				}
			} catch (Exception) {
				await DisplayAlert ("", "Sorry, rewards not avilable at the moment, please try again later", "OK");
			} finally {
				UserDialogs.Instance.HideLoading ();
			}	
		}

		/// <summary>
		/// Skips the intro and shows the detail grid, with the web view hidden.
		/// </summary>
		void OnSkip (object sender, EventArgs e)
		{
			campaignGridView1.IsVisible = false;
			campaignGridView2.IsVisible = false;
			homeWebView.IsVisible = false;
			campaignGridView2.IsVisible = true;
		}

		/// <summary>
		/// Returns to the intro grid with the carousel rewound to its first slide.
		/// </summary>
		void OnBackToInfo(object sender, EventArgs e)
		{
			campaignCarousel.SelectedIndex = 0;
			campaignGridView1.IsVisible = true;
			campaignGridView2.IsVisible = false;
		}

		void OnClose(object sender, EventArgs e)
		{
			// For year end campaign only
			GetCampaignSliders ();
		}

		/// <summary>
		/// Clearing the selection lets the same row be tapped again. The item is passed with an
		/// as-cast, so a non-InboxMessage item arrives as null.
		/// </summary>
		async void Handle_InboxTapped (object sender, ItemTappedEventArgs e)
		{
			if (e.Item == null) {
				return;
			}

			((ListView)sender).SelectedItem = null;
			await Navigation.PushAsync(new MessageDetailsPage (e.Item as InboxMessage));
		}

		/// <summary>
		/// Hides every view, the web view included. Callers then make the one view they need
		/// visible.
		/// </summary>
		private void Reset ()
		{			
			campaignGridView1.IsVisible = false;
			campaignGridView2.IsVisible = false;
			homeWebView.IsVisible = false;
			inboxListView.IsVisible = false;
		}
	}
}
