/*
 * Plays video for VideoPlayerView through a VideoView centred in a black FrameLayout. The
 * element's source, play, pause and seek events drive the player. A 500 ms timer reports the
 * duration and position back to the element in seconds. Dispose sets a flag that makes the timer
 * stop.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GarriNia.Droid;
using static Android.Media.MediaPlayer;
using Android.Media;

[assembly: ExportRenderer(typeof(GarriNia.VideoPlayerView), typeof(VideoPlayerControlRenderer_Droid))]

namespace GarriNia.Droid
{
    public class VideoPlayerControlRenderer_Droid : ViewRenderer
    {
		VideoView player;
		VideoPlayerView parent;
		bool disposed;
		public VideoPlayerControlRenderer_Droid()
        {
            // The VideoView is created with the renderer's Context before any element is attached,
            // and OnElementChanged reuses it.
            player = new VideoView(Context);
        }
        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
			base.OnElementChanged(e);
			parent = Element as VideoPlayerView;

			// The layout and the event wiring are built only once, while no native view exists.
			if (Control == null)
			{
				// Create holder layout
				FrameLayout innerLayout = new FrameLayout(Context);
				innerLayout.SetBackgroundColor(Android.Graphics.Color.Black);

				var layoutLayoutParams = new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
				innerLayout.LayoutParameters = layoutLayoutParams;

				// The match-parent size is copied from the holder's parameters, and centre gravity
				// is added.
				var videoLayoutParams = new FrameLayout.LayoutParams(layoutLayoutParams)
				{
					Gravity = Android.Views.GravityFlags.Center
				};
				player.LayoutParameters = videoLayoutParams;

				parent.OnSourceChanged += (sender, ev) => {
					// An empty source hides the player. Any other source stops current playback,
					// loads the new URI and sets the loading state, which the Prepared handler
					// clears.
					if (parent.source == "")
					{
						player.Visibility = Android.Views.ViewStates.Invisible;
					}
					else
					{
						player.Visibility = Android.Views.ViewStates.Visible;
						if (player.IsPlaying)
						{
							player.StopPlayback();
						}
						player.SetVideoURI(Android.Net.Uri.Parse(parent.source));

						player.SeekTo(1000); // Neccessary to start with first frame as preview
						parent.SetLoading(true);
					}
				};

				parent.OnPlay += (sender, ev) => {
					player.Start();
				};

				parent.OnPause += (sender, ev) => {
					player.Pause();
				};

				parent.TimeChangeRequested += (sender, ev) => {
					double time = (ev as Xamarin.Forms.ValueChangedEventArgs).NewValue;
					// Converts seconds to the milliseconds that SeekTo expects. For example, 12.5
					// becomes 12500.
					int newVal = (int)(time*1000);
					// The seek is skipped whenever the player reports that it cannot seek forward.
					bool canSeek = player.CanSeekForward();

					if (canSeek)
					{
						player.SeekTo(newVal);
					}
				};

				player.Prepared += (sender, ev) => {
					if (parent != null)
					{
						parent.SetLoading(false);
					}
				};

				Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
				{
					// the page is closed: stop, so the timer no longer holds the player and its element
					if (disposed)
						return false;
					// The duration is read only while the element has no positive total. Duration
					// is in milliseconds, so 95400 becomes 95.
					if (parent.totalPlaybackTime <= 0)
					{
						parent.totalPlaybackTime = player.Duration / 1000;
					}
					parent.SetCurrentPlaybackTime(player.CurrentPosition / 1000);
					if (parent.LoadingState == VideoPlayer.LoadState.Playable)
					{
						parent.SetLoading(false);
					}
					// Returning true makes the timer fire again after another 500 ms.
					return true;
				});

				innerLayout.AddView(player);
				SetNativeControl(innerLayout);
            }
        }

		protected override void Dispose(bool disposing)
		{
			// This flag is read by the timer callback, which then returns false and ends.
			disposed = true;
			base.Dispose(disposing);
		}
    }
}
