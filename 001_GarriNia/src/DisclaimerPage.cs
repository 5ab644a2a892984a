/*
 * Builds a disclaimer page: a caution heading and first warning, three bulleted warnings in a
 * scroll view, and a bottom bar with Decline and Acknowledge buttons. Either button stores the
 * user's answer in the application's persisted properties, keyed by the user string given to the
 * constructor. It then raises Accepted or Declined, and the caller decides what happens next.
 * Declining also sends an analytics event and awaits a call to SecureStorageAccountStore.SaveUser
 * with two nulls before it records the answer.
 */
using Xamarin.Forms;
using System;
using GarriNia.Helpers;
using Microsoft.AppCenter.Analytics;

namespace GarriNia
{
    public class DisclaimerPage : ContentPage
    {
        /// <summary>
        /// Each event is raised only after the answer has been written into
        /// Application.Current.Properties. The page does not navigate by itself, so a subscriber
        /// has to move the app on.
        /// </summary>
        public event EventHandler Accepted;
        public event EventHandler Declined;

        /// <summary>
        /// Used as the dictionary key for the stored answer, so each distinct user string keeps its
        /// own ACCEPTED or DECLINED value.
        /// </summary>
        string user;

        public DisclaimerPage(string user)
        {
            this.user = user;
            // The cast unboxes the resource, so "EvtalinGray" must exist in the application
            // resources and must hold a Color.
            BackgroundColor = (Color)Application.Current.Resources["EvtalinGray"];

            // Acknowledge uses EndAndExpand and Decline uses StartAndExpand. In a horizontal stack
            // this pushes the two buttons to opposite ends of the bar.
            Button acceptButton = new Button
            {
                Text = "Acknowledge".GetTranslationString(),
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            acceptButton.Clicked += OnAcceptClicked;

            Button declineButton = new Button
            {
                Text = "Decline".GetTranslationString(),
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            declineButton.Clicked += OnDeclineClicked;

            // The bar asks for a height of 55. Its bottom padding adds Constants.SAFE_AREA_BOTTOM
            // so the buttons stay clear of the device's bottom inset. Decline is listed first, so
            // it sits on the left.
            var bottomBarLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 55,
                Padding = new Thickness(20, 0,20, Constants.SAFE_AREA_BOTTOM),
                BackgroundColor = (Color)Application.Current.Resources["EvtalinNavy"],
                Children = { declineButton, acceptButton }
            };
            // One medium text size drives the warning font size, the vertical gap between warning
            // blocks, and the bullet column width. All three therefore scale together with the
            // platform's text size.
            double textSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            // With zero spacing the scroll view sits directly on top of the navy bar. The bar
            // comes last, so it stays at the bottom while the warnings scroll above it.
            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new ScrollView
                    {
                        // The warnings are translated and can be long, so they scroll.
                        // CenterAndExpand centres them vertically when they fit on screen.
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                    Content = new StackLayout
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = textSize,
                        Padding = new Thickness(20, Constants.SAFE_AREA_TOP, 20, 20),
                        Children =
                        {
                            new StackLayout
                            {
                                // Zero spacing keeps the CAUTION heading directly above the first
                                // warning. The outer textSize spacing applies only between this
                                // block and the bullets.
                                Spacing = 0,
                                Children = {
                                    new Label_Bold
                                    {
                                        TextColor = Color.Black,
                                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                        Text = $"{"CAUTION".GetTranslationString()}:"
                                    },
                                    new Label_Regular
                                    {
                                        XAlign = TextAlignment.Start,
                                        FontSize = textSize,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        TextColor = Color.Black,
                                        Text = "WARNING MESSAGE 1".GetTranslationString()
                                    },
                                }
                            },
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 5,
                                Children =
                                {
                                    new Label_Regular
                                    {
                                        // The bullet label is fixed at twice the text size, so
                                        // every wrapped warning line starts at the same indent.
                                        // For example, a text size of 16 gives a 32-unit bullet
                                        // column plus the 5-unit row spacing.
                                        TextColor = Color.Black,
                                        WidthRequest = textSize * 2,
                                        FontSize = textSize,
                                        Text = "•"
                                    },
                                    new Label_Regular
                                    {
                                        XAlign = TextAlignment.Start,
                                        FontSize = textSize,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        TextColor = Color.Black,
                                        Text = "WARNING MESSAGE 2".GetTranslationString()
                                    },
                                }
                            },
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 5,
                                Children =
                                {
                                    new Label_Regular
                                    {
                                        // Same bullet row layout as the previous warning, so the
                                        // bullets line up vertically.
                                        TextColor = Color.Black,
                                        WidthRequest = textSize * 2,
                                        FontSize = textSize,
                                        Text = "•"
                                    },
                                    new Label_Regular
                                    {
                                        XAlign = TextAlignment.Start,
                                        FontSize = textSize,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        TextColor = Color.Black,
                                        Text = "WARNING MESSAGE 3".GetTranslationString()
                                    },
                                }
                            },
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 5,
                                Children =
                                {
                                    new Label_Regular
                                    {
                                        TextColor = Color.Black,
                                        WidthRequest = textSize * 2,
                                        FontSize = textSize,
                                        Text = "•"
                                    },
                                    new Label_Regular
                                    {
                                        XAlign = TextAlignment.Start,
                                        FontSize = textSize,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        TextColor = Color.Black,
                                        Text = "WARNING MESSAGE 4".GetTranslationString()
                                    },
                                }
                            },
                        }
                    }
                    },
                        bottomBarLayout
                }
            };

            // The whole tree is built once in the constructor. None of the labels is kept in a
            // field, so their text cannot be changed after construction.
            Content = stackLayout;
        }

        /// <summary>
        /// Records acceptance for this user. SavePropertiesAsync is not awaited, so Accepted is
        /// raised while the save may still be in progress.
        /// </summary>
        void OnAcceptClicked(object sender, EventArgs e)
        {
            Application.Current.Properties[user] = "ACCEPTED";
            Application.Current.SavePropertiesAsync();

            // With no subscribers the choice is still stored, but nothing else happens.
            if (Accepted != null)
                Accepted(this, EventArgs.Empty);
        }

        /// <summary>
        /// The order matters here. The analytics event goes first, then the awaited SaveUser call,
        /// and only after that completes is DECLINED stored and Declined raised. If SaveUser
        /// throws, neither of those later steps runs.
        /// </summary>
        async void OnDeclineClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Declined Disclaimer");
            await SecureStorageAccountStore.SaveUser(null, null);
            Application.Current.Properties[user] = "DECLINED";
            // As on accept, the save is started but not awaited before the event fires.
            Application.Current.SavePropertiesAsync();

            if (Declined != null)
                Declined(this, EventArgs.Empty);
        }
    }
}
