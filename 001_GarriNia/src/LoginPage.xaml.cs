/*
 * Runs the sign-in screen. A login tap checks the network, saves the credentials and hides the
 * form rows from index 2 onward behind a loading indicator sized to them. It then loads the video
 * list and routes the user. Users whose Application property holds "ACCEPTED" go straight to the
 * home page; other users see a disclaimer first. ResetPage clears the saved user and shows the
 * same rows again when loading fails or the disclaimer is declined.
 */
using System;

using Xamarin.Forms;
using Xamarin.Auth;
using System.Security.Cryptography;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Microsoft.AppCenter.Push;
using GarriNia.Helpers;

namespace GarriNia
{
    public partial class LoginPage : ContentPage
    {

        /// <summary>
        /// Wires the login button and the register label's tap gesture, and hides the navigation
        /// bar on this page.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            LoginButton.Clicked += OnLoginClicked;
            NavigationPage.SetHasNavigationBar(this, false);
            var registerTapGesture = new TapGestureRecognizer();
            registerTapGesture.Tapped += OnRegisterTapped;
            registerLabel.GestureRecognizers.Add(registerTapGesture);
        }

        public async void OnLoginClicked(object sender, EventArgs e)
        {
            // Checked before anything is saved, so an offline tap leaves stored credentials and
            // the form untouched.
            if (!DependencyService.Get<IInfoService>().HasNetworkConnection())
            {
                Application.Current.MainPage.DisplayAlert("No Network Connection", "Please try again when you have service or a wi-fi connection", "Okay");
                return;
            }
           
            // An empty field becomes "-1", so SaveUser always receives a non-null string.
            string usr = username.Text == null ? "-1" : username.Text;
            string pass = password.Text == null ? "-1" : password.Text;

            //Save username and password
            await SecureStorageAccountStore.SaveUser(usr, pass);
            
            //Hide the login screen stuff, show the activiy indicator
            double heightLoad = 0;
            // The first two children stay visible. Each hidden child adds its height plus 15 of
            // spacing; for example, three 40-high rows give 3×55 − 25 = 140 for the indicator.
            for (int i = 2; i < loginStack.Children.Count; i++)
            {
                heightLoad += 15;
                heightLoad += loginStack.Children[i].Height;
                loginStack.Children[i].IsVisible = false;
            }
            heightLoad -= 25; // Remove the padding from the last label providing 25 from the bottom
            loadIndicator.HeightRequest = heightLoad;
            loadIndicator.IsVisible = true;
            loadIndicator.IsRunning = true;


            //Attempt to load the list of videos
            bool loaded = await VideoStore.LoadVideos();

            // Only a successful video load records the login date and leaves the form hidden.
            if (loaded)
            {
                //Save last login date
                Settings.LastLoginDate = DateTime.Now.ToString("O");
                try
                {
                    // Disclaimer acceptance is stored per username in
                    // Application.Current.Properties; any value other than "ACCEPTED" shows the
                    // disclaimer.
                    if (Application.Current.Properties.ContainsKey(usr) && Application.Current.Properties[usr].ToString() == "ACCEPTED")
                    {
                        NavigationPage np = new NavigationPage(new HomePage());
                        Application.Current.MainPage = np;
                    }
                    else
                    {
                        // Accepting replaces the whole navigation root with the home page, while
                        // declining pops back here and restores the form.
                        DisclaimerPage disPage = new DisclaimerPage(usr);
                        disPage.Accepted += 
                        (object s, EventArgs ev) =>
                        {
                            NavigationPage np = new NavigationPage(new HomePage());
                            Application.Current.MainPage = np;
                        };
                        disPage.Declined += 
                        (object s, EventArgs ev) =>
                        {
                            this.Navigation.PopAsync();
                            this.ResetPage();
                        };
                        NavigationPage.SetHasNavigationBar(disPage, false);
                        Navigation.PushAsync(disPage);
                    }
                }
                catch (Exception ex)
                {
                    // Clears the recorded date before rethrowing, so a failed routing isn't
                    // remembered as a login.
                    Settings.LastLoginDate = string.Empty;
                    throw new Exception(ex.ToString());
                }
            }
            else //Not loaded
            {
                this.ResetPage();
            }
        }

        /// <summary>
        /// Clears the stored user, then restores the form after 250 ms on a one-shot timer;
        /// returning false stops it repeating.
        /// </summary>
        private async void ResetPage()
        {
            await SecureStorageAccountStore.SaveUser(null, null);
            Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
            {
                loadIndicator.IsVisible = false;
                loadIndicator.IsRunning = false;
                // Mirrors the index range hidden in OnLoginClicked.
                for (int i = 2; i < loginStack.Children.Count; i++) //start from 2
                {
                    loginStack.Children[i].IsVisible = true;
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    username.BackgroundColor = Color.White;
                    password.BackgroundColor = Color.White;
                }
                
                return false;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The light status bar style is only requested on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBar>().SetStatusBarLight();
            }
        }

       
        public void OnRegisterTapped(object sender, EventArgs e)
        {
                string culture = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName;
                // Tags the event with the current two-letter language code.
                Analytics.TrackEvent("Register Tapped", new Dictionary<string, string> { { "Language", culture } });
                Navigation.PushAsync(new RegisterPage());
        }

        /// <summary>
        /// Records the larger dimension only while Constants._usableScreenHeight is null, so
        /// rotation gives the same value; 375×667 gives 667.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // if screen height isn't set, set it
            if (Constants._usableScreenHeight == null)
            {
                Constants.usableScreenHeight = Math.Max(width, height);
            }
        }

    }
}
