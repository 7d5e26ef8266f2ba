using System;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;

namespace RenroFen
{
    public class BasePage : ContentPage
    {
        public static Config.StarDealTabs SelectedStarDealTab;

        /// <summary>
        /// Lowercase hex MD5 of the text, today's date when asked, and the API salt.
        /// </summary>
        public static string GenerateSignature(string text, bool withDate)
        {
            string key = string.Format("{0}{1}{2}", text, withDate ? DateTime.Now.ToString("yyyy-MM-dd") : "", "API_SALT_PLACEHOLDER");
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] sBytes = md5Hash.ComputeHash(Encoding.ASCII.GetBytes(key));
                return BitConverter.ToString(sBytes).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// A plain Exception is one the page threw with the server's message; anything else gets
        /// the page's fallback message.
        /// </summary>
        protected void HandleException(Exception ex, string message)
        {
            Console.WriteLine(ex);
            DisplayAlert("", ex.GetType() == typeof(Exception) ? ex.Message : message, "OK");
        }

        protected void Logout()
        {
            Config.Username = Config.FullName = Config.Mobile = Config.MembershipTier = Config.UserId = Config.CardNumber = "";
            DependencyService.Get<INative>().ClearWebViewCookie();
        }
    }
}
