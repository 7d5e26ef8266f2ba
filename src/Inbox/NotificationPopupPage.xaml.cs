/*
 * Presents one inbox message as a popup and marks it read when it is dismissed, either by tapping
 * outside it or by the close control. MarkAsRead starts the signed read request without waiting
 * for it. It then lowers the shared unread counter on RootPage and redraws the badge on the root
 * page of the main page's detail navigation. Its finally block pops the popup.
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
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenroFen.Inbox
{
    public partial class NotificationPopupPage : PopupPage
    {
        InboxMessage message;
        public NotificationPopupPage(InboxMessage message)
        {
            InitializeComponent();

            this.message = message;
            BindingContext = this.message;
        }

        protected override bool OnBackgroundClicked()
        {
            // MarkAsRead closes the popup itself, so false keeps the plug-in from closing it again.
            MarkAsRead();
            return false;
        }

        private async void CloseButton_Tapped(object sender, EventArgs e)
        {
           await MarkAsRead();
        }

        public async Task MarkAsRead(){
            try
            {
                Url requestUrl = "https://www.retailer.example"
                                       .AppendPathSegment("mapi/Notification")
                                       .AppendPathSegment("read")
                                       .SetQueryParams(new
                                       {
                                           message_id = message.Id,
                                           signature = BasePage.GenerateSignature(string.Format("message_id={0}", message.Id), true)
                                       }, Flurl.NullValueHandling.Remove);
                // The request is started but not awaited. The counter and badge change without
                // waiting for the server reply, and a failed request never reaches the catch
                // below.
                _ = requestUrl.GetStringAsync();

                if (RootPage.TotalUnreadMessage > 0)
                {
                    RootPage.TotalUnreadMessage--;

                    // Expects the main page to be a RootPage whose Detail is a NavigationPage.
                    // Otherwise a null reference throws here, the catch logs it, and the finally
                    // still closes the popup.
                    RootPage rp = Application.Current.MainPage as RootPage;
                    NavigationPage np = rp.Detail as NavigationPage;
                    bool hasSecondaryToolbarItem = np.RootPage.ToolbarItems.FirstOrDefault(ti => ti.Priority == 0) != null;
                    // The badge goes on toolbar index 1 on iOS or when the root page has a
                    // toolbar item with Priority 0, else on index 0.
                    bool shouldOverlay = Device.RuntimePlatform == Device.iOS || hasSecondaryToolbarItem;
                    // The badge text is the already decremented count, so 3 unread shows as "2"
                    // after this call.
                    DependencyService.Get<INative>().SetBadge(np.RootPage, shouldOverlay ? 1 : 0, RootPage.TotalUnreadMessage.ToString(), Color.Red, Color.White);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                // Runs after success or failure, so the popup closes even if the counter or badge
                // update threw.
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
