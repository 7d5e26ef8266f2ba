/*
 * Shows one inbox message with its HTML content in a web view, and calls the notification API to
 * mark it read or delete it. The constructor binds the message. It then queues UI work on the main
 * thread: show a loading indicator, trim the toolbar, load the HTML, and await MarkMessageAsRead,
 * whose finally block hides that indicator. Both requests send the message id and a signature over
 * "message_id=<id>" as query parameters. Only the read call lowers the static unread counter on
 * RootPage.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flurl.Http;
using Flurl;
using Newtonsoft.Json;
using RenroFen.Model;
using Xamarin.Forms;

namespace RenroFen.Inbox
{
    public partial class MessageDetailsPage : BasePage
    {
        /// <summary>
        /// Kept for the id that the read and delete requests send; the same object is also the
        /// binding context.
        /// </summary>
        InboxMessage message;
        public MessageDetailsPage(InboxMessage message)
        {
            InitializeComponent();

            this.message = message;
            BindingContext = message;

            Device.BeginInvokeOnMainThread(async () =>
            {
                UserDialogs.Instance.ShowLoading(null);

                if(!message.AllowDelete) {
                    // Removes whichever toolbar item comes first, so the page must declare at
                    // least one toolbar item, or this index throws.
                    ToolbarItems.Remove(ToolbarItems[0]);
                }

                contentWebView.Source = new HtmlWebViewSource { Html = message.Content };
                await MarkMessageAsRead();
            });
        }

        private void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
        }

        private async Task MarkMessageAsRead(){
            string responseString; ApiResponse response;
            try
            {
                // NullValueHandling.Remove drops any query parameter whose value is null instead
                // of sending it empty.
                Url requestUrl = "https://www.retailer.example"
                                       .AppendPathSegment("mapi/Notification")
                                       .AppendPathSegment("read")
                                       .SetQueryParams(new
                                       {
                                           message_id = message.Id,
                                           signature = GenerateSignature(string.Format("message_id={0}", message.Id), true)
                                       }, Flurl.NullValueHandling.Remove);
                 
                // A network failure or non-success status throws here, which skips the counter
                // decrement and falls to the catch, where it is only logged.
                responseString = await requestUrl.GetStringAsync();
                response = JsonConvert.DeserializeObject<ApiResponse>(responseString);

                // Guarded so the count stops at zero: 1 becomes 0, and a later read leaves it at
                // 0.
                if (RootPage.TotalUnreadMessage > 0)
                {
                    RootPage.TotalUnreadMessage--;
                }
                  
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                // Hides the indicator shown in the constructor whether the request succeeded or
                // threw.
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void DeleteMessage(object sender, EventArgs e)
        {
            // DisplayAlert returns true only for the Confirm button, so Cancel sends nothing.
            bool answer = await DisplayAlert("Confirm Delete", "Are you sure you want to delete this message?", "Confirm", "Cancel");
            if (!answer) {
                return;
            }

            string responseString; ApiResponse response;
            try
            {
                // Same signed query as the read call, sent to the delete path segment.
                Url requestUrl = "https://www.retailer.example"
                                       .AppendPathSegment("mapi/Notification")
                                       .AppendPathSegment("delete")
                                       .SetQueryParams(new
                                       {
                                           message_id = message.Id,
                                           signature = GenerateSignature(string.Format("message_id={0}", message.Id), true) }, Flurl.NullValueHandling.Remove);
                
                responseString = await requestUrl.GetStringAsync();
                response = JsonConvert.DeserializeObject<ApiResponse>(responseString);
                // Pops back to the list only on success; a failed request leaves the page open
                // with the error shown.
                await this.Navigation.PopAsync();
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
