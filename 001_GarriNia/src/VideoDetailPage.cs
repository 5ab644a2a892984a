/*
 * Video overlay laid out absolutely over the app: a video player across the top, a details pane
 * below it, and a gray border box behind the player. Show loads an optional video, turns on
 * landscape support, slides and scales the overlay into place and fades the details in. Collapse
 * pauses playback, hides the controls, slides the overlay below the screen and fades the details
 * out, and `isCollapsed` records which of the two states it is in. On Android, leaving full screen
 * drops landscape support and animates the overlay and player back to their portrait sizes.
 */
using System;
using System.Linq;

using Xamarin.Forms;

namespace GarriNia
{
    public class VideoDetailPage : AbsoluteLayout
    {
        public VideoModel video;
        public VideoPlayer videoPlayer;
        public DetailsView details;
        public BoxView videoBorder;

        TapGestureRecognizer tap;

        /// <summary>
        /// Starts true, set false by Show and true again by Collapse.
        /// </summary>
        public bool isCollapsed;

        public VideoDetailPage()
        {
            this.BackgroundColor = Color.Black;

            this.isCollapsed = true;
            this.videoPlayer = new VideoPlayer();
            this.videoPlayer.BackButtonTapped += (sender, e) => { this.Collapse(); };
            if (Device.RuntimePlatform == "Android")
                this.videoPlayer.ExitedFullScreen += OnVideoPlayerExitedFullScreen;

            this.details = new DetailsView();
            this.details.Opacity = 0;

            this.videoBorder = new BoxView()
            {
                BackgroundColor = Color.Gray,
                IsVisible = false
            };

            // The player height follows the device width; for example a ratio of 0.5 on a 400-wide
            // device gives 200.
            double videoCanvasHeight = Constants.DEVICE_WIDTH * Constants.VIDEO_SIZE_RATIO;

            double detailsCanvasHeight;
            // The details pane takes what remains of the screen's height in portrait, or of the
            // device width in landscape.
            if (DependencyService.Get<IInfoService>().GetOrientation() == DeviceOrientations.Portrait)
            {
                detailsCanvasHeight = Constants.usableScreenHeight - videoCanvasHeight;
            }
            else
            {
                detailsCanvasHeight = Constants.DEVICE_WIDTH - videoCanvasHeight;
            }
            // Children added later draw on top, so the player covers the border, which covers
            // nothing of the details below. WidthProportional makes a width of 1 mean the full
            // layout width, while y and height stay absolute.
            this.Children.Add(details, new Rectangle(0, videoCanvasHeight + Constants.SAFE_AREA_TOP, 1, detailsCanvasHeight), AbsoluteLayoutFlags.WidthProportional);
            // Offset by -1 and two units larger, the border frames the player with a one-unit edge
            // when made visible.
            this.Children.Add(videoBorder, new Rectangle(-1, -1, Constants.DEVICE_WIDTH + 2, videoCanvasHeight + 2), AbsoluteLayoutFlags.None);
            this.Children.Add(videoPlayer, new Rectangle(0, Constants.SAFE_AREA_TOP, 1, videoCanvasHeight), AbsoluteLayoutFlags.WidthProportional);


        }

        private void OnVideoPlayerFullScreen(object sender, EventArgs e)
        {
            DependencyService.Get<IInfoService>().ForceLandscape();
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                int cutoutNotchHeight = 24;
                double canvasHeight = Constants.DEVICE_HEIGHT;
                double canvasWidth = Constants.DEVICE_WIDTH;

                this.LayoutTo(new Rectangle(0, 0, canvasWidth, canvasHeight - cutoutNotchHeight), 250, Easing.SinInOut);
                this.videoPlayer.LayoutTo(new Rectangle(0, 0, canvasWidth, canvasHeight - cutoutNotchHeight), 250, Easing.SinInOut);
                Device.StartTimer(TimeSpan.FromMilliseconds(350), () =>
                {
                    videoPlayer.RefreshPlaybackControlLayout();
                    return false;
                });
                return false;
            });
        }
        private void OnVideoPlayerExitedFullScreen(object sender, EventArgs e)
        {
            DependencyService.Get<IInfoService>().RemoveLandscapeSupport();

            // After a 100 ms delay the overlay returns to full device size and the player to width
            // times ratio; returning false runs the timer once.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                this.LayoutTo(new Rectangle(0, 0, Constants.DEVICE_WIDTH, Constants.DEVICE_HEIGHT), 250, Easing.SinInOut);
                this.videoPlayer.LayoutTo(new Rectangle(0, 0, Constants.DEVICE_WIDTH, Constants.DEVICE_WIDTH * Constants.VIDEO_SIZE_RATIO), 250, Easing.SinInOut);
                return false;
            });
        }

        /// <summary>
        /// The same video goes to the player and the details pane so both show one item.
        /// </summary>
        public void SetVideo(VideoModel v, VideoSeriesModel series)
        {
            this.video = v;
            this.videoPlayer.SetVideo(video);
            this.details.SetVideo(v, series);
        }
        public void Show(VideoModel v = null, VideoSeriesModel series = null)
        {
            DependencyService.Get<IInfoService>().SetLandscapeSupport();

            this.IsVisible = true;
            this.Opacity = 1;

            // Controls are shown only when nothing is playing, so resuming an open video keeps its
            // current control state.
            if (this.videoPlayer.VideoState != VideoPlayer.PlaybackState.Playing)
                this.videoPlayer.ShowControls();
            if (v != null)
                this.SetVideo(v, series);
            // Layout is forced before the animations so they start from current bounds; ScaleTo
            // and TranslateTo undo the offset Collapse applied.
            this.ForceLayout();
            this.ScaleTo(1, 250, Easing.CubicOut);
            this.TranslateTo(0, 0, 250, Easing.CubicOut);
            this.videoBorder.IsVisible = false;
            this.details.FadeTo(1, 200, Easing.CubicOut);
            this.isCollapsed = false;

        }

        public void Collapse()
        {
            DependencyService.Get<IInfoService>().RemoveLandscapeSupport();
            // When the player is laid out more than one unit wider than the device, the method
            // stops here, leaving the overlay open after landscape support has already been
            // removed.
            if (this.videoPlayer.Width > Constants.DEVICE_WIDTH + 1)
                return;

            if (this.videoPlayer.VideoState == VideoPlayer.PlaybackState.Playing)
                this.videoPlayer.Pause();
            if (Device.OS == TargetPlatform.Android)
                DependencyService.Get<IStatusBar>().ShowStatusBar();

            DependencyService.Get<IInfoService>().RemoveLandscapeSupport();
            this.videoPlayer.HideControls();

            // Moving 50 units past the device height puts the overlay fully off screen.
            this.TranslateTo(0,Constants.DEVICE_HEIGHT + 50, 350, Easing.CubicOut);
            this.videoBorder.IsVisible = true;

            this.details.FadeTo(0, 300, Easing.CubicOut);
            this.isCollapsed = true;

        }

        public void RotateToFullScreen()
        {
            // The player grows to one unit over the device width and to the usable height rounded
            // up plus one, for example 731.4 becomes 733.
            this.videoPlayer.LayoutTo(new Rectangle(0, 0, Constants.DEVICE_WIDTH + 1, Math.Ceiling(Constants.usableScreenHeight) + 1), 250);
            this.videoPlayer.EnteredFullScreen();
        }
        public void ExitFullScreen()
        {
            // Leaving full screen is delegated entirely to the player.
            this.videoPlayer.ExitFullScreen();
        }

    }


}
