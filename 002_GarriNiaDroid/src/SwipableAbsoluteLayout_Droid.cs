/*
 * Android renderer that watches every touch in DispatchTouchEvent, before the children see it, and
 * decides for each gesture whether it is a horizontal swipe. From then on, OnInterceptTouchEvent
 * takes the gesture from the children.
 */
using System;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GarriNia.Droid;

[assembly: ExportRenderer(typeof(GarriNia.SwipableAbsoluteLayout), typeof(SwipableAbsoluteLayout_Droid))]

namespace GarriNia.Droid
{
    // Reports a horizontal drag across the layout to SwipableAbsoluteLayout: Drag with the distance
    // from where the finger went down, DragStopped with the velocity on release (both in
    // device-independent units). Once a drag has begun the layout keeps the gesture from its children.
    public class SwipableAbsoluteLayout_Droid : VisualElementRenderer<SwipableAbsoluteLayout>
    {
        /// <summary>
        /// Where the finger went down, in raw screen pixels.
        /// </summary>
        float startX;
        float startY;
        bool isDragging;
        VelocityTracker velocityTracker;

        public SwipableAbsoluteLayout_Droid(Context context) : base(context)
        {
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var layout = Element;
            if (layout != null)
            {
                float density = Resources.DisplayMetrics.Density;
                switch (e.ActionMasked)
                {
                    case MotionEventActions.Down:
                        // Raw coordinates are screen-based, so the distance stays correct if the
                        // layout itself moves during the drag.
                        startX = e.RawX;
                        startY = e.RawY;
                        isDragging = false;
                        // Each gesture gets a fresh tracker; the old one is recycled back to
                        // Android's pool.
                        velocityTracker?.Recycle();
                        velocityTracker = VelocityTracker.Obtain();
                        velocityTracker.AddMovement(e);
                        break;

                    case MotionEventActions.Move:
                        velocityTracker?.AddMovement(e);
                        float dx = e.RawX - startX;
                        float dy = e.RawY - startY;
                        // A drag begins once the horizontal distance passes the touch slop and
                        // outweighs the vertical. At density 3 with a 24 px slop, dx 30 and dy 10
                        // start a drag and report Drag(10, 3.33).
                        if (!isDragging && Math.Abs(dx) > ViewConfiguration.Get(Context).ScaledTouchSlop && Math.Abs(dx) > Math.Abs(dy))
                        {
                            isDragging = true;
                        }
                        if (isDragging)
                        {
                            layout.Drag(dx / density, dy / density);
                        }
                        break;

                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        if (isDragging && velocityTracker != null)
                        {
                            velocityTracker.AddMovement(e);
                            // 1000 gives velocities in pixels per second, which are divided by
                            // density below; only the first pointer counts.
                            velocityTracker.ComputeCurrentVelocity(1000);
                            int pointerId = e.GetPointerId(0);
                            layout.DragStopped(velocityTracker.GetXVelocity(pointerId) / density, velocityTracker.GetYVelocity(pointerId) / density);
                        }
                        isDragging = false;
                        velocityTracker?.Recycle();
                        velocityTracker = null;
                        break;
                }
            }

            base.DispatchTouchEvent(e);
            // keep receiving the gesture even where no child takes the touch
            return true;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Once isDragging is set, the children receive a cancel and later events come to this
            // view.
            return isDragging || base.OnInterceptTouchEvent(ev);
        }
    }
}
