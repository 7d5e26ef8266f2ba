/*
 * Each button stores the URL for register, activate, login or continue, and GoToNextPage opens it.
 * When a RootPage is the main page, the URL is loaded into its current HomePage and this modal
 * page is popped. Otherwise a new RootPage opened on that URL replaces the main page.
 */
using System;
using Xamarin.Forms;

namespace RenroFen
{
    public partial class WelcomePage : ContentPage
    {
        string url;

        public WelcomePage(bool isFirstTime = true)
        {
            InitializeComponent();
        }

        void OnRegister(object sender, EventArgs e)
        {
            url = Config.URL_REGISTER;

            GoToNextPage();
        }

        void OnActivate(object sender, EventArgs e)
        {
            url = Config.URL_ACTIVATE;

            GoToNextPage();
        }

        void OnLogin(object sender, EventArgs e)
        {
            url = Config.URL_LOGIN;

            GoToNextPage();
        }

        void OnContinue(object sender, EventArgs e)
        {
            url = Config.HOMEPAGE;

            GoToNextPage();
        }

        void GoToNextPage()
        {
            var currentPage = Application.Current.MainPage;
            if (currentPage.GetType() == typeof(RootPage))
            {
                var naviPage = ((RootPage)Application.Current.MainPage).Detail as NavigationPage;
                // Assumes the detail stack's current page is a HomePage; any other page makes
                // homePage null and SetURL throws.
                var homePage = naviPage.CurrentPage as HomePage;

                homePage.SetURL(url);
                homePage.SetSelectedTabAndMenu(url);

                // The modal page is popped only in this branch; the other branch replaces the main
                // page instead.
                Navigation.PopModalAsync();
            }
            else
            {
                Application.Current.MainPage = new RootPage(url);
            }
        }
    }
}
