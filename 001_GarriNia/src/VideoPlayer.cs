/*
 * Builds a video player layout that stacks the native video view, a poster image, the playback
 * controls and a bottom underline. Control events arrive through handlers that seek, play or
 * pause, and request an orientation change for fullscreen, and each user action refreshes
 * lastInteractionTime. A polling timer hides the controls once 2.5 s pass without interaction.
 * SetVideo logs how far the previous video got, shows the new poster, resets the controls and
 * loads the video on a background task. VideoState records what the user asked for, separately
 * from the view's own isPlaying.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace GarriNia
{
    public class VideoPlayer : AbsoluteLayout
	{
		VideoPlayerView videoPlayerView;
		PlaybackControls playbackControls;
		/// <summary>
		/// Refreshed by each user interaction; the hide timer measures idle time from it.
		/// </summary>
		DateTime lastInteractionTime;
		/// <summary>
		/// Ensures only one hide timer polls at a time; the timer clears it when it stops.
		/// </summary>
		bool isHideControlsTimerRunning;
		VideoModel video;
		/// <summary>
		/// Changed only by EnteredFullScreen and ExitFullScreen, not by the fullscreen button
		/// itself.
		/// </summary>
		bool isFullScreen;

		BoxView underline;

        /// <summary>
        /// Shown by SetVideo, then hidden by the first Play or by any slider use.
        /// </summary>
        Image posterImage;

        /// <summary>
        /// Seconds jumped by the back and forward buttons.
        /// </summary>
        const double TIME_SKIP_INTERVAL = 15;

		public enum PlaybackState
		{
			Stopped,
			Playing,
			Paused
		}

		/// <summary>
		/// Set by Play, Pause and SetVideo; slider touch-up resumes playback only when this is
		/// Playing.
		/// </summary>
		public PlaybackState VideoState;
		public enum LoadState
		{
			Playable = 0,
			PlaythroughOK = 1,
			Stalled = 2,
			Unkown = 3
		}

		public event EventHandler BackButtonTapped;
		public event EventHandler ExitedFullScreen;

		public LoadState LoadingState
		{
			// Forwards to the video view, and falls back to Unkown when there is no view.
			get { return videoPlayerView != null ? videoPlayerView.LoadingState : LoadState.Unkown; }
			set { if (videoPlayerView != null) { videoPlayerView.LoadingState = value; } }
		}

		public VideoPlayer()
		{
			videoPlayerView = new VideoPlayerView();
			playbackControls = new PlaybackControls(true);
			isHideControlsTimerRunning = false;
			isFullScreen = false;

			posterImage = new Image
			{
				IsVisible = false
			};

			playbackControls.PrimaryButtonTapped += OnPrimaryButtonTapped;
			playbackControls.BackButtonTapped += OnBackButtonTapped;
			playbackControls.SliderDragged += OnTimeSliderDragged;
			playbackControls.SliderTouchUp += OnTimeSliderTouchUp;
			playbackControls.ViewTapped += OnControlsViewTapped;
			playbackControls.FullScreenTapped += OnFullScreenTapped;
			playbackControls.GoBackTimeTapped += OnGoBackTimeTapped;
			playbackControls.GoForwardTimeTapped += OnGoForwardTimeTapped;
			videoPlayerView.LoadingStateChanged += OnLoadingStateChanged;
			videoPlayerView.PlaybackTimeChanged += OnPlaybackTimeChanged;
			underline = new BoxView() { BackgroundColor = Color.FromHex("cccccc"), HeightRequest = 1, VerticalOptions = LayoutOptions.FillAndExpand };

            // Added in draw order: video at the bottom, poster over it, controls on top, each
            // sized to the whole layout.
            Children.Add(videoPlayerView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.SizeProportional);
            Children.Add(posterImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.SizeProportional);
			Children.Add(playbackControls, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.SizeProportional);
			// A Y proportion of 1 anchors the 1-high line to the bottom edge across the full
			// width.
			Children.Add(underline, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
		}

		private void OnGoBackTimeTapped(object sender, EventArgs e)
		{
			lastInteractionTime = DateTime.Now;

			// At 20 s this seeks to 5 s; at 10 s or exactly 15 s it falls to the else branch and
			// seeks to 0.
			if (videoPlayerView.currentPlaybackTime - TIME_SKIP_INTERVAL > 0)
			{
				videoPlayerView.RequestTimeChange(videoPlayerView.currentPlaybackTime - TIME_SKIP_INTERVAL);
			} 
			else
			{
				videoPlayerView.RequestTimeChange(0);
			}
		}

		private void OnGoForwardTimeTapped(object sender, EventArgs e)
		{
			lastInteractionTime = DateTime.Now;

			// With a 100 s video at 90 s, 105 exceeds the duration, so playback seeks to 100. This
			// needs a video already set.
			if (videoPlayerView.currentPlaybackTime + TIME_SKIP_INTERVAL <= video.durationSeconds)
			{
				videoPlayerView.RequestTimeChange(videoPlayerView.currentPlaybackTime + TIME_SKIP_INTERVAL);
			} 
			else 
			{
				videoPlayerView.RequestTimeChange(video.durationSeconds);
			}
		}

		/// <summary>
		/// Called from outside once the orientation has changed. It hides the status bar on iOS,
		/// the back button and the controls.
		/// </summary>
		public void EnteredFullScreen()
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
                DependencyService.Get<IStatusBar>().HideStatusBar();
			}

			videoPlayerView.EnteredFullscreen();
			// Swaps the fullscreen button glyph, and ExitFullScreen swaps it back.
			playbackControls.FullScreenButton.Text = "\uEF74";
			playbackControls.HideBackButton();
			playbackControls.HideControls();
			isFullScreen = true;
		}

		public void ExitFullScreen()
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
                DependencyService.Get<IStatusBar>().ShowStatusBar();
			}

			videoPlayerView.ExitedFullscreen();
			playbackControls.FullScreenButton.Text = "\uEF73";
			playbackControls.ShowBackButton();
			isFullScreen = false;
		}

		/// <summary>
		/// Only asks the platform to rotate; isFullScreen changes when the host later calls
		/// EnteredFullScreen or ExitFullScreen.
		/// </summary>
		async void OnFullScreenTapped(object sender, EventArgs e)
		{
			lastInteractionTime = DateTime.Now;

			if (!isFullScreen)
			{
				DependencyService.Get<IInfoService>().ForceLandscape();
			} 
			else
			{
                DependencyService.Get<IInfoService>().ForcePortrait();
			}
		}

		public void RefreshPlaybackControlLayout()
		{
			playbackControls.RefreshLayout();
		}

		void OnPlaybackTimeChanged(object sender, EventArgs e)
		{
			var newValue = ((ValueChangedEventArgs)e).NewValue;
			playbackControls.UpdateTime(newValue);

			// Reaching the end reveals the controls so the user can act on the finished video.
			if (video != null && newValue >= video.durationSeconds)
			{
				ShowControls();
			}
		}

		void OnTimeSliderDragged(object sender, EventArgs e)
		{
            if (posterImage.IsVisible) 
            {
                posterImage.IsVisible = false;
            }

            var value = ((ValueChangedEventArgs)e).NewValue;
            // The slider value is a fraction of the duration: 0.25 on a 200 s video seeks to 50 s.
            var newPlaybackTime = video.durationSeconds * value;

            // Playback pauses while dragging but VideoState is left as it is, so touch-up can
            // resume.
            if (videoPlayerView.isPlaying) 
			{
				videoPlayerView.Pause();
			}
            
			videoPlayerView.RequestTimeChange(newPlaybackTime);

			lastInteractionTime = DateTime.Now;

			// If the controls have faded, a drag shows them again and starts the hide countdown.
			if (playbackControls.ControlsView.Opacity < 1)
			{
				playbackControls.ShowControls();
				TriggerHideControlsTimer();
			}
		}

		void OnTimeSliderTouchUp(object sender, EventArgs e)
		{
            if (posterImage.IsVisible) 
            {
                posterImage.IsVisible = false;
            }

            var value = ((ValueChangedEventArgs)e).NewValue;
			var newPlaybackTime = video.durationSeconds * value;

			videoPlayerView.RequestTimeChange(newPlaybackTime);
           
			lastInteractionTime = DateTime.Now;

			// Resumes only when the user was playing before the drag.
			if (VideoState == PlaybackState.Playing) 
			{
				videoPlayerView.Play();
			}

			if (playbackControls.ControlsView.Opacity < 1)
			{
				playbackControls.ShowControls();
				TriggerHideControlsTimer();
			}
		}

		void OnControlsViewTapped(object sender, EventArgs e)
		{
			playbackControls.ShowControls();
			lastInteractionTime = DateTime.Now;
			TriggerHideControlsTimer();
		}

		/// <summary>
		/// For streamed videos, a Stalled or Unkown state shows the spinner. Downloaded videos and
		/// every other state stop it.
		/// </summary>
		void OnLoadingStateChanged(object sender, EventArgs e)
		{
			if (video == null)
			{
				return;
			}

			if (!video.IsDownloaded) {
				if (this.LoadingState == LoadState.Stalled || this.LoadingState == LoadState.Unkown)
				{
					playbackControls.StartLoadIndicator();
					return;
				}
			}

			playbackControls.StopLoadIndicator();
		}

	    void OnBackButtonTapped(object sender, EventArgs e)
		{
			// The view and controls are cleared before listeners are notified.
			videoPlayerView.ClearVideo();
			playbackControls.Reset();

			if (BackButtonTapped != null)
			{
				BackButtonTapped.Invoke(sender, e);
			}
		}

		void OnPrimaryButtonTapped(object sender, EventArgs e)
		{
			lastInteractionTime = DateTime.Now;

			// The hide timer starts only when playback starts, so the controls stay up while
			// paused.
			if (VideoState != PlaybackState.Playing)
			{
				Play();
				TriggerHideControlsTimer();
			}
			else
			{
				Pause();
			}
		}

		/// <summary>
		/// Polls every 0.5 s. If the last touch was at 0 s, the tick at 2.5 s hides the controls,
		/// clears the flag and returns false to stop the timer. On Android, a finger still on the
		/// slider refreshes the interaction time and keeps polling instead.
		/// </summary>
		void TriggerHideControlsTimer()
		{
			if (isHideControlsTimerRunning == false)
			{
				isHideControlsTimerRunning = true;

				Device.StartTimer(TimeSpan.FromSeconds(0.5), () =>
				{
					if (lastInteractionTime.AddSeconds(2.5) <= DateTime.Now)
					{
						if (playbackControls.TimeSlider.isTouchDown && Device.RuntimePlatform == Device.Android)
						{
							lastInteractionTime = DateTime.Now;
							return true;
						}
						else
						{
							playbackControls.HideControls();
							isHideControlsTimerRunning = false;
							return false;	
						}
					}

					return true;
				});
			}
		}

		public void Play()
		{
			// A visible poster marks the first play since SetVideo, so the Start Video event is
			// sent once per video unless the slider was used first.
			if (posterImage.IsVisible)
			{
                posterImage.IsVisible = false;
                var language = CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName;

                Analytics.TrackEvent("Start Video", new System.Collections.Generic.Dictionary<string, string>
				                     {
						                    { "Title", video.title },
						                    { "Language", language },
						                    { "IsDownloaded", video.IsDownloaded.ToString() }
				                     }
				);
			}

            videoPlayerView.Play();
			VideoState = PlaybackState.Playing;
		}

		public void Pause()
		{
			videoPlayerView.Pause();
			VideoState = PlaybackState.Paused;
		}

		internal void SetVideo(VideoModel v) {
			// Before switching, logs the previous video's progress rounded to one decimal: 45 of
			// 120 s is 0.375, which rounds to 0.4 and is reported as about 40%.
			if (video != null) {
				const string eventName = "VIDEO: ";
				var length = videoPlayerView.currentPlaybackTime / video.durationSeconds;
                var percentage = Math.Round(length, 1) * 100;

				Analytics.TrackEvent(eventName + video.title, new System.Collections.Generic.Dictionary<string, string>
					{ 
						{ "Completion Percentage", percentage + "%"} 
					}
				);
			}

            posterImage.Source = v.imageSrc;
            posterImage.IsVisible = true;

			// Controls are reset and the state is set to Stopped before the new video is stored.
			playbackControls.Reset();
			VideoState = PlaybackState.Stopped;
			video = v;

			if (!v.IsDownloaded)
			{
				playbackControls.StartLoadIndicator();
			}

			playbackControls.UpdateDurationTime(v.durationSeconds);
			playbackControls.ShowControls();

            playbackControls.TopLabel.Text = v.title;

			// Loading runs on a background task, after the poster, title and controls are already
			// set up.
			Task.Run(() => videoPlayerView.SetVideo(v));
		}

		internal void ShowControls()
		{
			playbackControls.ShowControls();
		}

		internal void HideControls()
		{
			playbackControls.HideControls();
		}
	}
}
