/*
 * Holds a video player's state (source link, current and total playback time, playing flag, load
 * state) and turns calls on it into events for its subscribers. Play, Pause, seek requests and
 * source changes go out as events. Playback time, loading state, taps and fullscreen changes come
 * back in through public methods that raise their own events. SetVideo checks connectivity and
 * link reachability, may fetch a new link, then applies the source on the main thread before
 * raising OnSourceChanged.
 */
using System;
using Xamarin.Forms;

namespace GarriNia
{
    /// <summary>
    /// Video player view.
    /// The Xamarin.Forms custom renderer framwork requires a Xamarin.Forms.View as a 
    /// Custom Renderer base. The 'source' property is where the line contact with 
    /// the Native Video player is made.
    /// However, the video player is able to set its state directly because of the way the renderer
    /// is written. This allows commands to bubble up from the native layer.
    /// </summary>
    public class VideoPlayerView : Xamarin.Forms.View
    {
		public string source;
		public double currentPlaybackTime;
		public double totalPlaybackTime;
        private bool userRequestedFullscreen;
        public bool isPlaying;

		/// <summary>
		/// Event that fires when 'Play' is called on this object
		/// </summary>
		public event EventHandler OnPlay;

		/// <summary>
		/// Event that fires when 'Pause' is called on this object
		/// </summary>
		public event EventHandler OnPause;

		/// <summary>
		/// Called when the video source is changed
		/// </summary>
		public event EventHandler OnSourceChanged;

        /// <summary>
        /// Called when the player is tapped
        /// </summary>
        public event EventHandler Tapped;

		/// <summary>
		/// Called when the current playback time changes
		/// </summary>
		public event EventHandler PlaybackTimeChanged;

        /// <summary>
        /// Called when the loading state changes
        /// </summary>
        public event EventHandler LoadingStateChanged;

        /// <summary>
        /// Raised by RequestTimeChange with the current and the requested time; currentPlaybackTime
        /// only changes later, through SetCurrentPlaybackTime.
        /// </summary>
        public event EventHandler TimeChangeRequested;

		/// <summary>
		/// Event called going fullscreen
		/// </summary>
		public event EventHandler WentFullscreen;

		/// <summary>
		/// Event called while exiting fullscreen
		/// </summary>
		public event EventHandler LeftFullscreen;

        private VideoPlayer.LoadState _loadingState;
        public VideoPlayer.LoadState LoadingState 
        { 
            get { return _loadingState; }
            // The event fires after _loadingState is assigned, so handlers read the new state; it
            // fires even when the value is unchanged.
            set 
            {
                _loadingState = value;
                if (LoadingStateChanged != null)
                    LoadingStateChanged(this, EventArgs.Empty);
            }    
        }

        /// <summary>
        /// Init this instance.
        /// </summary>
		public VideoPlayerView()
        {
            source = "";
            currentPlaybackTime = 0.0;
            BackgroundColor = Color.Black;
            userRequestedFullscreen = false;
            isPlaying = false;

            // Every tap on the view is forwarded through OnTapped to Tapped subscribers.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += OnTapped;
            GestureRecognizers.Add(tapGesture);
        }

		public void EnteredFullscreen()
		{
			if (WentFullscreen != null)
				WentFullscreen(this, EventArgs.Empty);
		}

		public void ExitedFullscreen()
		{
			if (LeftFullscreen != null)
				LeftFullscreen(this, EventArgs.Empty);
		}

        public void OnTapped(object sender, EventArgs e)
        {
            if (Tapped != null)
                Tapped(this, e);
        }

		/// <summary>
		/// Handlers get the old and new times, for example 10.0 and 12.5, and currentPlaybackTime
		/// still reads 10.0 while they run.
		/// </summary>
		public void SetCurrentPlaybackTime(double time)
		{
			if (PlaybackTimeChanged != null)
				PlaybackTimeChanged(this, new ValueChangedEventArgs(currentPlaybackTime, time));
			currentPlaybackTime = time;
		}

		/// <summary>
		/// isPlaying becomes true only if an OnPlay handler is attached; with no subscriber, Play
		/// changes nothing.
		/// </summary>
		public void Play()
		{
			if (OnPlay != null) 
			{
				OnPlay (this, EventArgs.Empty);
                isPlaying = true;
			}
		}

        /// <summary>
        /// Like Play, isPlaying is cleared only when an OnPause handler exists.
        /// </summary>
        public void Pause()
        {
            if (OnPause != null)
            {
                OnPause(this, EventArgs.Empty);
                isPlaying = false;
            }
        }

        internal void RequestTimeChange(double time)
        {
            if (TimeChangeRequested != null)
                TimeChangeRequested(this, new ValueChangedEventArgs(currentPlaybackTime, time));
        }

        /// <summary>
        /// Maps true to Stalled and false to Playable, so LoadingStateChanged fires on every call.
        /// </summary>
        public void SetLoading(bool isLoading)
        {
            if(isLoading)
                LoadingState = VideoPlayer.LoadState.Stalled;
            else
                LoadingState = VideoPlayer.LoadState.Playable;
        }

        /// <summary>
        /// Sets the given video as the player's source
        /// </summary>
        public async void SetVideo(VideoModel v)
        {
            // Downloaded videos skip both network checks and go straight to the source update.
            if (!v.IsDownloaded && !DependencyService.Get<IInfoService>().HasNetworkConnection())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // This alert is shown on the root page of the navigation stack, while the
                    // failure alert below uses MainPage.
                    Application.Current.MainPage.Navigation.NavigationStack[0].DisplayAlert("No Network Connection", "Please try again when you have either network or Wifi connection.", Helpers.TranslateExtension.GetTranslationString("OK"));
                });
                return;
            }
            else if (!v.IsDownloaded && !DependencyService.Get<IMediaService>().IsUrlReachable(v.sourceUrl))
            {
                try
                {
                    // A fresh link is fetched only when the stored one cannot be reached.
                    v.sourceUrl = await VideoStore.GetSecureUrl(v.key);
                }
                catch (Exception)
                {
                    // On failure the alert is shown and the unreachable source is not applied.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("Video Unavailable", Helpers.TranslateExtension.GetTranslationString("Video unavailable MESSAGE"), Helpers.TranslateExtension.GetTranslationString("OK"));
                    });
                    return;
                }
            }
            // A downloaded, reachable or freshly linked video reaches this update, which runs on the
            // main thread, resets isPlaying and takes totalPlaybackTime from durationSeconds.
            Device.BeginInvokeOnMainThread(() =>
            {
                source = v.sourceUrl;
                isPlaying = false;
                totalPlaybackTime = v.durationSeconds;
                if (OnSourceChanged != null)
                    OnSourceChanged(this, EventArgs.Empty);
                return;
            });
        }

		/// <summary>
		/// Only the source is cleared; playback times, isPlaying and LoadingState keep their
		/// values.
		/// </summary>
		public void ClearVideo()
		{
			source = "";
			if (OnSourceChanged != null) 
			{
				OnSourceChanged (this, EventArgs.Empty);
			}
		}
    }
}
