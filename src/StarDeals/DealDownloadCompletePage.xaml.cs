/*
 * Confirmation page shown after a deal download or a voucher redemption; isRedeem swaps the image
 * and text and what the two buttons do. After a download, My Deal switches the top bar to tab 4
 * and More pops to the root. After a redemption, My Deal pops to the root and More switches to tab
 * 1.
 */
using System;
using Xamarin.Forms;

namespace RenroFen.StarDeals
{
    public partial class DealDownloadCompletePage : BasePage
    {
        bool isRedeem;

        public DealDownloadCompletePage(bool isRedeem=false)
        {
            InitializeComponent();

            if(isRedeem)
            {
                tickImage.Source = "tick_star";
                youGotDealLabel.Text = "You just redeem a Star Deal, Enjoy !";
            }

            this.isRedeem = isRedeem;
        }

        void OnMyDeal(object sender, EventArgs e)
        {
            if (isRedeem)
                Navigation.PopToRootAsync();
            else
                topBar.OnTab4(sender,e);
        }

        void OnMore(object sender, EventArgs e)
        {
            if (isRedeem)
                topBar.OnTab1(sender, e);
            else
                Navigation.PopToRootAsync();
        }
    }
}
