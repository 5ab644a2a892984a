/*
 * Picks the first page at startup and after a language change. With a stored last login date it
 * shows a splash while VideoStore loads videos, then the home page or the login page; otherwise it
 * shows the walkthrough. A LanguageChanged message from OptionsContentView switches the culture,
 * clears VideoStore and runs that sign-in path again.
 */
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Multilingual;
using GarriNia.Helpers;

namespace GarriNia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Only messages sent by an OptionsContentView under this name, with a CultureInfo
            // argument, reach the handler.
            MessagingCenter.Subscribe<OptionsContentView, CultureInfo>(this, "LanguageChanged", OnLanguageChanged);

            if (Settings.LastLoginDate != string.Empty)
            {
                SignIn();
            }
            else
            {
                MainPage = new WalkthroughPage();
            }
        }

        private async void SignIn()
        {
            MainPage = new LoginSplashPage();

            bool loaded = await VideoStore.LoadVideos();

            //stored and downloaded videos stay watchable without a network
            if (loaded || !DependencyService.Get<IInfoService>().HasNetworkConnection())
            {
                MainPage = new NavigationPage(new HomePage());
            }
            else
            {
                MainPage = new NavigationPage(new LoginPage())
                {
                    BarTextColor = (Color)Resources["EvtalinNavy"],
                    BarBackgroundColor = (Color)Resources["EvtalinGray"]
                };
            }
        }

        private void OnLanguageChanged(OptionsContentView sender, CultureInfo culture)
        {
            CrossMultilingual.Current.CurrentCultureInfo = culture;
            // The culture is set and the store cleared before SignIn, so SignIn rebuilds the pages
            // and reloads videos only after the switch.
            VideoStore.ClearData();
            SignIn();
        }
    }
}
