/*
 * Renders PlaybackControls by passing the native view's touch and generic motion events to a
 * GestureDetector. The detector's listener calls OnTapped on the element for each confirmed single
 * tap, and fling and scroll keep the base behaviour. The handlers are attached when the first
 * element arrives and detached when the element is removed.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GarriNia.Droid;
using static Android.Views.GestureDetector;

[assembly: ExportRenderer(typeof(GarriNia.PlaybackControls), typeof(VideoPlayerGestureBox_Droid))]

namespace GarriNia.Droid
{
    public class VideoPlayerGestureListener : GestureDetector.SimpleOnGestureListener
	{
		PlaybackControls gestureBox;
		public VideoPlayerGestureListener(PlaybackControls gb)
		{
			gestureBox = gb;
		}
		public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			return base.OnFling(e1, e2, velocityX, velocityY);

		}

        public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
			return base.OnScroll(e1, e2, distanceX, distanceY);
        }

		/// <summary>
		/// Android calls this once the detector has ruled out a double tap.
		/// </summary>
		public override bool OnSingleTapConfirmed(MotionEvent e)
		{
			gestureBox.OnTapped();
			return base.OnSingleTapConfirmed(e);
		}
	};

    public class VideoPlayerGestureBox_Droid : ViewRenderer
    {
		VideoPlayerGestureListener _listener;
		GestureDetector _detector;
		public VideoPlayerGestureBox_Droid()
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

			// The listener and detector are created once and stay bound to the first element that
			// arrives.
			if(_listener == null)
			{
				_listener = new VideoPlayerGestureListener(Element as PlaybackControls);
				_detector = new GestureDetector(_listener);
			}

			// A null NewElement means the renderer is being detached, so the handlers are removed.
			if(e.NewElement == null)
			{
				GenericMotion -= HandleGenericMotion;
				Touch -= HandleTouch;
			}

			// Handlers are added only on the first attach, so they are not subscribed twice.
			if(e.OldElement == null)
			{
				GenericMotion += HandleGenericMotion;
				Touch += HandleTouch;
			}

        }

		void HandleTouch(object sender, Android.Views.View.TouchEventArgs e)
		{
			_detector.OnTouchEvent(e.Event);
			// the touch goes on to OnTouchEvent, where Forms' gesture recognizers (swipe down) get it
			e.Handled = false;
		}

		void HandleGenericMotion(object sender, Android.Views.View.GenericMotionEventArgs e)
		{
			// Generic motion events, such as those from a mouse, go to the same detector.
			_detector.OnTouchEvent(e.Event);
		}
    }
}
