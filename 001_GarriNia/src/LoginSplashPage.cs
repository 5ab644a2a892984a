/*
 * Splash page shown while logging in: a navy full-screen stack with a spinning indicator above a
 * translated "Logging In" label, both gray. It also records the usable screen height into shared
 * constants the first time the page is sized, before other pages need it.
 */
using System;
using Xamarin.Forms;
using GarriNia.Helpers;

namespace GarriNia
{
    public class LoginSplashPage : ContentPage
    {
        public LoginSplashPage()
        {
            StackLayout layout = new StackLayout() { BackgroundColor = (Color)Application.Current.Resources["EvtalinNavy"], HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            layout.Children.Add(new ActivityIndicator() { Color = (Color)Application.Current.Resources["EvtalinGray"], HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, IsRunning = true });

            layout.Children.Add(new Label()
            {
                Text = "Logging In".GetTranslationString(),
                TextColor = (Color)Application.Current.Resources["EvtalinGray"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            });
            this.Content = layout;
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Only the first size allocation is recorded, while the value is still null; later
            // rotations or resizes leave it unchanged.
            if (Constants._usableScreenHeight == null)
            {
                // The larger of the two sides is kept, so the stored height is the long side in
                // either orientation, for example 411 by 731 stores 731.
                Constants.usableScreenHeight = Math.Max(width, height);
            }
        }
    }
}
