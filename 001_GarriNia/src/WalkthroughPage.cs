/*
 * Shows a seven-page onboarding walkthrough. Seven images sit side by side in a horizontal strip
 * that slides sideways, above a bottom bar with a row of seven dots between Prev and Next. The
 * current page is recorded only by which dot has tintColor as its background, and every handler
 * finds the page by searching for that dot. Drags reported by SwipableAbsoluteLayout move the
 * strip and fade the image under it. On release the strip snaps to a neighbouring page or back to
 * the current one. Pressing Next on the last page, or pressing close, replaces the main page with
 * a login page inside a navigation page.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using System;

namespace GarriNia
{
    public class WalkthroughPage : ContentPage
    {
        SwipableAbsoluteLayout absLayout;
        List<Frame> dotList;
        List<Image> imageList;
        /// <summary>
        /// With a corner radius of 5, half of this size, each dot frame is drawn as a circle.
        /// </summary>
        private const int DOT_SIZE = 10;
        const int PADDING = 30;
        Button_Semibold backButton;
        Button_Semibold nextButton;
        /// <summary>
        /// Besides colouring the buttons, this value marks the current page. A dot whose background
        /// equals it is the lit one.
        /// </summary>
        Color tintColor = (Color)Application.Current.Resources["EvtalinBlue"];
        StackLayout imageStack;

        /// <summary>
        /// Strip offset at the start of the current drag. Drag offsets are added to it, and button
        /// presses and snaps set it to the destination page.
        /// </summary>
        double currentTranslationX;

        /// <summary>
        /// On iOS, inactive dots are transparent and show only their grey outline. On other
        /// platforms they are filled light grey.
        /// </summary>
        Color dotInactiveBackground;

        public WalkthroughPage()
        {
            if(Device.RuntimePlatform == Device.iOS)
            {
                dotInactiveBackground = Color.Transparent;
            }
            else
            {
                dotInactiveBackground = Color.FromHex("cccccc");
            }
            currentTranslationX = 0;

            if(Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBar>().SetStatusBarDark();
            }

            dotList = new List<Frame>();
            imageList = new List<Image>();
            absLayout = new SwipableAbsoluteLayout
            {
                Padding = new Thickness(0, 0, 0, PADDING),
                BackgroundColor = (Color)Application.Current.Resources["EvtalinGray"]
            };

            absLayout.DragOccured += OnDragOccured;
            absLayout.DragStopOccured += OnDragStopped;

            backButton = new Button_Semibold
            {
                BackgroundColor = Color.Transparent,
                TextColor = tintColor,
                Text = "Prev",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            backButton.Clicked += OnBackClicked;

            nextButton = new Button_Semibold
            {
                BackgroundColor = Color.Transparent,
                TextColor = tintColor,
                Text = "Next",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            nextButton.Clicked += OnNextClicked;

            var closeButton = new IconButton
            {
                BackgroundColor = Color.Transparent,
                TextColor = tintColor,
                Text = "\uEEBA",
                FontSize = 28,
                Margin = new Thickness(-30, 0, 0, -30)
            };
            closeButton.Clicked += OnCloseClicked;
            // The spacing equals the image width, so each page sits two screen widths after the
            // previous one. For example, with a screen width of 375, page 3 is shown by
            // translating the strip to -2250.
            imageStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = Math.Min(Constants.DEVICE_WIDTH, Constants.DEVICE_HEIGHT),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            

            var bottomBarLayout = new StackLayout
            {
                Padding = new Thickness(30,0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            bottomBarLayout.Children.Add(backButton);

            // Each pass adds one dot to the bar and one image to the strip. This keeps dotList and
            // imageList index-aligned with the image files numbered 1 to 7. Every image starts
            // fully transparent.
            for (int i = 0; i < 7; i++)
            {
                var dot = new Frame
                {
                    Padding = new Thickness(0),
                    HasShadow = false,
                    WidthRequest = DOT_SIZE,
                    HeightRequest = DOT_SIZE,
                    CornerRadius = 5,
                    BackgroundColor = dotInactiveBackground,
                    OutlineColor = Color.FromHex("888888"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                dotList.Add(dot);

                bottomBarLayout.Children.Add(dot);

                Image image = new Image
                {
                    Source = "walkthrough"+(i+1).ToString()+".png",
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = Math.Min(Constants.DEVICE_WIDTH, Constants.DEVICE_HEIGHT),
                    Opacity = 0
                };
                imageStack.Children.Add(image);
                imageList.Add(image);
            }

            // Page 0 starts lit and visible. Its outline stays grey until the user returns to it
            // with Prev.
            dotList[0].BackgroundColor = tintColor;
            imageList[0].Opacity = 1;

            bottomBarLayout.Children.Add(nextButton);

            var safeTop = Constants.SAFE_AREA_TOP;
            // This becomes the bottom bar's height, and it is also subtracted when sizing the
            // images.
            var safeBottom = Device.RuntimePlatform == Device.iOS ? 20 : 45;
            var paddingTop = 40;

            // The image height is the longer screen side minus the top offset, the bar height plus
            // 5, and half the bottom padding. For example, 812 on iOS gives 812 - 40 - 25 - 15 =
            // 732.
            var projectedImageHeight = Math.Max(Constants.DEVICE_WIDTH, Constants.DEVICE_HEIGHT) - paddingTop - (safeBottom + 5) - PADDING * 0.5;

            // The strip uses absolute bounds 14 screen widths wide. That leaves room for the 13
            // widths the seven images and six gaps need, so the strip is not squeezed to the page
            // width.
            absLayout.Children.Add(imageStack,
                new Rectangle(0, paddingTop,
                    Math.Min(Constants.DEVICE_WIDTH, Constants.DEVICE_HEIGHT) *14,
                    projectedImageHeight),
                    AbsoluteLayoutFlags.None);

            // Proportional width 1 spans the page. Proportional Y 1 pins the bar to the bottom,
            // and its height is the absolute safeBottom.
            absLayout.Children.Add(bottomBarLayout, new Rectangle(0, 1, 1, safeBottom), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            // Proportional X 1 puts the 40-by-40 close button at the right edge. Its Y is the
            // absolute safe-area top.
            absLayout.Children.Add(closeButton, new Rectangle(1, safeTop, paddingTop, paddingTop), AbsoluteLayoutFlags.XProportional);
            Content = absLayout;

        }

        /// <summary>
        /// X here is the drag offset from where the touch began. Movement is allowed from one
        /// screen width right of page 0 to 13 widths left. The nearest page's image is faded by its
        /// distance from rest. For example, with width 375 and translation -600, index 1 gets
        /// opacity |(375 - 600) / 375| = 0.6.
        /// </summary>
        void OnDragOccured(object sender, EventArgs e)
        {
            var dragEvent = e as DragEventArgs;
            var screenWidth = Math.Min(Constants.DEVICE_WIDTH, Constants.DEVICE_HEIGHT);

            double translation = currentTranslationX + dragEvent.DragPosition.X;
            double stripWidth = 7 * screenWidth + (6 * screenWidth);
            if (translation <= screenWidth && translation >= -stripWidth)
            {
                imageStack.TranslationX = translation;
                int index = (int)Math.Round((-translation) / (screenWidth * 2));
                imageList[index].Opacity = Math.Abs((screenWidth + translation % (screenWidth * 2))/screenWidth);
            }
        }

        void OnDragStopped(object sender, EventArgs e)
        {
            var screenWidth = Math.Min(Constants.DEVICE_WIDTH, Constants.DEVICE_HEIGHT);
            // DragStopped passes velocity, so X here is the horizontal release speed, not a
            // position.
            var xVel = (e as DragEventArgs).DragPosition.X;
            currentTranslationX = imageStack.TranslationX;
            //the page whose dot is lit, and how far the strip was dragged left of it
            int index = dotList.FindIndex(dot => dot.BackgroundColor == tintColor);
            double translation = -currentTranslationX - index * (screenWidth * 2);
            
            // Moving more than 40% of a screen width past the current page's rest position picks a
            // neighbour. For example, with width 375 on page 2 (rest -1500), a strip at -1700
            // gives 200 > 150, so it goes next.
            var displayNext = translation > screenWidth * .4;
            var displayPrevious = translation < -screenWidth * .4;

            // A flick faster than 500 or a long enough drag changes page, except backward from
            // page 0 or forward from page 6. Every other case springs back to the current page.
            if (index != 0 && (xVel > 500 || displayPrevious))
            {
                OnBackClicked(this, EventArgs.Empty);
            }
            else if (index != 6 && (xVel < -500 || displayNext))
            {
                OnNextClicked(this, EventArgs.Empty);
            }
            else
            {
                
                imageList[index].FadeTo(1, 250, Easing.CubicOut);
                imageStack.TranslateTo(-index * (screenWidth * 2), 0, 250, Easing.CubicOut);
                currentTranslationX = -index * (screenWidth * 2);
            }
        }
        /// <summary>
        /// The search starts at 1 because page 0 has no previous page. The method moves the lit dot
        /// one place left, hides and disables Prev when arriving on page 0, and restores the Next
        /// label when leaving page 6.
        /// </summary>
        void OnBackClicked(object sender, EventArgs eventArgs)
        {
            var screenWidth = Math.Min(Constants.DEVICE_HEIGHT, Constants.DEVICE_WIDTH);
            for (int i = 1; i < 7; i++)
            {
                if(dotList[i].BackgroundColor == tintColor)
                {
                    dotList[i].BackgroundColor = dotInactiveBackground;
                    dotList[i].OutlineColor = Color.FromHex("888888");
                    dotList[i - 1].BackgroundColor = tintColor;
                    dotList[i - 1].OutlineColor = tintColor;

                    if (i == 1)
                    {
                        backButton.FadeTo(0, 250);
                        backButton.IsEnabled = false;
                    }
                    else
                    if (i == 6)
                    {
                        nextButton.Text = "Next";
                    }

                    imageStack.TranslateTo(-(i - 1) * (screenWidth * 2), 0, 250);
                    // The offset is set to the destination at once while the animation is still
                    // running, so a drag that starts mid-animation measures from the target page.
                    currentTranslationX = -(i-1) * (screenWidth * 2);
                    imageList[i].FadeTo(0, 250, Easing.CubicOut);
                    imageList[i - 1].FadeTo(1, 250, Easing.CubicOut);

                    return;
                }
            }
        }

        /// <summary>
        /// On page 6, Next leaves the walkthrough. Otherwise it lights the next dot, shows Prev
        /// when leaving page 0, and relabels the button Done on arriving at page 6. The early
        /// return stops the loop from advancing more than one page.
        /// </summary>
        void OnNextClicked(object sender, EventArgs eventArgs)
        {
            var screenWidth = Math.Min(Constants.DEVICE_HEIGHT, Constants.DEVICE_WIDTH);
            
            for (int i = 0; i < 7; i++)
            {
                if(dotList[i].BackgroundColor == tintColor)
                {
                    if(i == 6)
                    {
                        Application.Current.MainPage = new NavigationPage(new LoginPage())
                        {
                            BarTextColor = (Color)Application.Current.Resources["EvtalinNavy"],
                            BarBackgroundColor = (Color)Application.Current.Resources["EvtalinGray"]
                        };
                    }
                    else
                    {
                        dotList[i].BackgroundColor = dotInactiveBackground;
                        dotList[i].OutlineColor = Color.FromHex("888888");
                        dotList[i + 1].BackgroundColor = tintColor;
                        dotList[i + 1].OutlineColor = tintColor;

                        if (i == 0)
                        {
                            backButton.FadeTo(1, 250);
                            backButton.IsEnabled = true;
                        }
                        else
                        if(i == 5)
                        {
                            nextButton.Text = "Done";
                        }

                        imageStack.TranslateTo(-(i+1) * (screenWidth * 2), 0, 250);
                        currentTranslationX = -(i + 1) * (screenWidth * 2);

                        imageList[i].FadeTo(0, 250, Easing.CubicOut);
                        imageList[i+1].FadeTo(1, 250, Easing.CubicOut);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Closing skips any remaining pages and opens the same login page that Next opens on the
        /// last page.
        /// </summary>
        void OnCloseClicked(object sender, EventArgs eventArgs)
        {
            Application.Current.MainPage = new NavigationPage(new LoginPage())
            {
                BarTextColor = (Color)Application.Current.Resources["EvtalinNavy"],
                BarBackgroundColor = (Color)Application.Current.Resources["EvtalinGray"]
            };
        }
    }

    /// <summary>
    /// Turns calls to Drag and DragStopped into events. The page reads the X value of the first as
    /// a drag offset and of the second as a velocity.
    /// </summary>
    public class SwipableAbsoluteLayout : AbsoluteLayout
    {
        public event EventHandler DragOccured;
        public event EventHandler DragStopOccured;

        public void Drag(float x, float y)
        {
            if(DragOccured != null)
            {
                DragOccured(this, new DragEventArgs(x, y));
            }
        }

        public void DragStopped(float xVel, float yVel)
        {
            if (DragStopOccured != null)
            {
                DragStopOccured(this, new DragEventArgs(xVel, yVel));
            }
        }
    }

    public class DragEventArgs : EventArgs
    {
        /// <summary>
        /// A single Point carries either a position or a velocity, depending on which event raised
        /// it.
        /// </summary>
        public Point DragPosition;
        public DragEventArgs(double x, double y)
        {
            DragPosition = new Point(x, y);
        }
    }
}
