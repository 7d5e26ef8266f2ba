/*
 * Contact form page that prefills name, email and contact number from Config and posts the enquiry
 * to a web endpoint. OnSend checks that all five fields are non-blank after trimming, sends them
 * URL-encoded and reads the reply as a JSON ApiResponse. A Status of 1 counts as success and pops
 * back to the navigation root; any other status becomes an exception, so server rejections and
 * network failures share one alert. The loading overlay is shown only once validation passes and
 * is hidden in finally however the request ends. The two other handlers open social pages in the
 * browser.
 */
using System;
using Acr.UserDialogs;
using Flurl.Http;
using RenroFen.Model;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace RenroFen
{
    public partial class ContactUsPage : ContentPage
    {
        public ContactUsPage()
        {
            InitializeComponent();

            nameEntry.Text = Config.FullName;
            emailEntry.Text = Config.Username;
            contactNoEntry.Text = Config.Mobile;
        }

        void OnFacebook(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.facebook.com/elredex"));
        }

        void OnInstagram(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.instagram.com/renrofen"));
        }

        async void OnSend(object sender, EventArgs e)
        {
            // Null-conditional Trim leaves an untouched field as null, which IsNullOrEmpty treats
            // like empty text; whitespace-only input trims to "" and is rejected too.
            var name = nameEntry.Text?.Trim();
            var email = emailEntry.Text?.Trim();
            var contactNo = contactNoEntry.Text?.Trim();
            var subject = subjectEntry.Text?.Trim();
            var message = messageEditor.Text?.Trim();

            // Checks run in form order and stop at the first blank field, so each tap shows at
            // most one prompt.
            if (string.IsNullOrEmpty(name))
            {
                await DisplayAlert("", "Please enter name", "OK");
                return;
            }

            if (string.IsNullOrEmpty(email))
            {
                await DisplayAlert("", "Please enter email", "OK");
                return;
            }

            if (string.IsNullOrEmpty(contactNo))
            {
                await DisplayAlert("", "Please enter contact number", "OK");
                return;
            }

            if (string.IsNullOrEmpty(subject))
            {
                await DisplayAlert("", "Please enter subject", "OK");
                return;
            }

            if (string.IsNullOrEmpty(message))
            {
                await DisplayAlert("", "Please enter message", "OK");
                return;
            }

            try
            {
                UserDialogs.Instance.ShowLoading("Sending");

                // The anonymous object's property names become the form field names, so renaming
                // these locals changes what the server receives.
                var json = await "https://www.elredex.com.my/a/MobileAppApi/sendEnquiry"
                    .PostUrlEncodedAsync(new { name, email, contactNo, subject, message })
                    .ReceiveString();

                var model = JsonConvert.DeserializeObject<ApiResponse>(json);
                if (model.Status == 1)
                {
                    await DisplayAlert("Successfully Sent", "Thanks for contact us", "OK");
                    await Navigation.PopToRootAsync();
                    return;
                }

                // Sends a rejected response into the catch below so its Message is shown the same
                // way as a transport error.
                throw new Exception(model.Message);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Could not send email", ex.Message + "\nplease try again.", "OK");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
