/*
 * Android renderer for GarriNia.Slider that hooks the Forms DragStarted and DragCompleted events
 * to drive the slider's touch state.
 */
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GarriNia.Droid;

[assembly: ExportRenderer(typeof(GarriNia.Slider), typeof(Slider_Droid))]

namespace GarriNia.Droid
{
    // Feeds GarriNia.Slider's touch hooks from the SeekBar: isTouchDown while a finger drags it,
    // then androidProgress (the SeekBar's 0 to 1000 progress) and TriggerTouchEnd on release.
    public class Slider_Droid : SliderRenderer
    {
        public Slider_Droid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Slider> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // Handlers come off the old element so a reused renderer stops updating a slider
                // it no longer shows.
                e.OldElement.DragStarted -= OnDragStarted;
                e.OldElement.DragCompleted -= OnDragCompleted;
            }

            if (e.NewElement != null)
            {
                e.NewElement.DragStarted += OnDragStarted;
                e.NewElement.DragCompleted += OnDragCompleted;
            }
        }

        void OnDragStarted(object sender, EventArgs e)
        {
            // Here Slider resolves to GarriNia.Slider, so a plain Forms slider gives null and is
            // left alone.
            var slider = Element as Slider;
            if (slider != null)
            {
                slider.isTouchDown = true;
            }
        }

        void OnDragCompleted(object sender, EventArgs e)
        {
            var slider = Element as Slider;
            if (slider != null && Control != null)
            {
                // Set before TriggerTouchEnd so its handlers read the release position.
                slider.androidProgress = Control.Progress;
                slider.TriggerTouchEnd();
            }
        }
    }
}
