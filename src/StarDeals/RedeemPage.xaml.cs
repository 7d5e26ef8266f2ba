/*
 * Shows a voucher's number as a scannable code and lets the member redeem it. The Redeem button
 * opens RedeemPopup, whose Proceed handler finds this page on the navigation stack and calls
 * ProceedRedeem. ProceedRedeem sends a signed redeemVoucher request, then pushes the confirmation
 * page in redeem mode. SwitchButton_Clicked toggles the code between QR and Code 128.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Flurl;
using Flurl.Http;
using RenroFen.Model;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using ZXing;

namespace RenroFen.StarDeals
{
    public partial class RedeemPage : BasePage
    {        
        const string baseUrl = "https://www.retailer.example/mapi/StarDeal";

        Voucher selectedDeal;
        bool isQRCode = true;

        public RedeemPage(Voucher selectedDeal)
        {
            InitializeComponent();

            this.selectedDeal = selectedDeal;
            // The date is shown in the current culture's short date format.
            selectedDeal.FormattedExpiryDate = $"Valid untill: {selectedDeal.RedeemEndDate.ToShortDateString()}";
            BindingContext = selectedDeal;
                        
            // The code starts as a 200 by 200 QR code, matching isQRCode's initial true.
            barcode.BarcodeValue = selectedDeal.VoucherNo;
            barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            barcode.BarcodeOptions.Height = 200;
            barcode.BarcodeOptions.Width = 200;
        }

        void OnCancel(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void OnRedeem(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PushAsync(new RedeemPopup(), true);
        }

        public async Task ProceedRedeem()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                // The signed text uses the key download_id, while the same value is sent under
                // voucher_id; the text lists download_id before member_id.
                var signatureText = $"download_id={selectedDeal.DownloadId}&member_id={Config.UserId}";
                var url = baseUrl.AppendPathSegment("redeemVoucher").SetQueryParams(new
                {
                    member_id = Config.UserId,
                    voucher_id = selectedDeal.DownloadId,
                    signature = GenerateSignature(signatureText, true)
                });
                var result = await url.GetJsonAsync<ApiResponse>();

                if (result.Status == 0) { throw new Exception(result.Message); }

                var redeemCompletePage = new DealDownloadCompletePage(true);
                // Hiding the back button keeps the user from returning to the redeem screen of a
                // voucher just redeemed.
                NavigationPage.SetHasBackButton(redeemCompletePage, false);
                await Navigation.PushAsync(redeemCompletePage);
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

        /// <summary>
        /// The QR code stays square at 200. Code 128 is linear, so it is rendered at 850 by 300 and
        /// shown in a wide 400 by 100 area.
        /// </summary>
        void SwitchButton_Clicked(object sender, EventArgs e)
        {
            isQRCode = !isQRCode;
            if(isQRCode)
            {
                barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
                barcode.BarcodeOptions.Height = 200;
                barcode.BarcodeOptions.Width = 200;
                barcode.HeightRequest = 200;
                barcode.WidthRequest = 200;
            }
            else
            {
                barcode.BarcodeFormat = ZXing.BarcodeFormat.CODE_128;
                barcode.BarcodeOptions.Height = 300;
                barcode.BarcodeOptions.Width = 850;
                barcode.HeightRequest = 100;
                barcode.WidthRequest = 400;
            }
        }
    }
}
