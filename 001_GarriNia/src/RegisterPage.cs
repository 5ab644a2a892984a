/*
 * Fills the page with a WebView showing the registration web page. On iOS, it asks the platform
 * status-bar service for a dark status bar both when the page is built and when it disappears.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IStatusBar>().SetStatusBarDark();
            }

            // The string converts implicitly to a URL web view source.
            Content = new WebView
            {
                Source = "https://www.arielcorp.com/Register",
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IStatusBar>().SetStatusBarDark();
            }
        }
    }
}
