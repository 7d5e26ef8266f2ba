/*
 * Builds the app's first page: a RootPage opened on HOMEPAGE when Config.HasLoginBefore is set,
 * else a WelcomePage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace RenroFen
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = Config.HasLoginBefore ? (Page)new RootPage(Config.HOMEPAGE) : new WelcomePage();
        }
    }
}
