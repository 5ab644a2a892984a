/*
 * RelativeLayout that fills itself with a SegmentedControl and, on Android only, a navy underline
 * that slides under the chosen segment. The inner control calls back into SelectionChanged, which
 * animates the underline and re-raises the change as this wrapper's own event. The getters read
 * the inner control's list and index.
 */
using System;
using Xamarin.Forms;

namespace GarriNia
{
    public class SegmentedControlWrapper : RelativeLayout
    {
        BoxView underline;

        SegmentedControl segmentedControl;

        public event EventHandler OnSelectionChanged;

        public SegmentedControlWrapper()
        {
            this.HorizontalOptions = LayoutOptions.FillAndExpand;

            segmentedControl = new SegmentedControl(this);
            segmentedControl.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.Children.Add(segmentedControl, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));

            if (Device.OS == TargetPlatform.Android)
            {
                segmentedControl.SetWrapper(this);
                // The application resources must hold a Color under EvtalinNavy, or this lookup or
                // cast throws.
                underline = new BoxView() { BackgroundColor = (Color)Application.Current.Resources["EvtalinNavy"] };
                // The underline takes the bottom tenth of the height and half the width, so it
                // spans one of two equal segments.
                this.Children.Add(underline, Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Height * 0.9), Constraint.RelativeToParent((parent)=> parent.Width / 2.0), Constraint.RelativeToParent((parent)=> parent.Height * 0.1));
            }
        }

        public void SelectItem(int index)
        {
            segmentedControl.SelectItem(index);
        }

        public void SelectionChanged()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                int selectedIndex = segmentedControl.selected;
                // Each index step moves the underline half the device width; for example, index 1
                // at width 360 gives 180. This lines up with the underline only when the wrapper
                // is as wide as Constants.DEVICE_WIDTH.
                double totalTranslate = (selectedIndex * Constants.DEVICE_WIDTH) * 0.5;
                double totalSpacing = (Constants.DEVICE_WIDTH * 0) * selectedIndex;
                underline.TranslateTo((totalTranslate + totalSpacing), 0, 200, Easing.CubicOut);
            }

            if (this.OnSelectionChanged != null)
                this.OnSelectionChanged(this, EventArgs.Empty);
        }

        public string GetSelectedTitle()
        {
            int selected = segmentedControl.selected;
            return segmentedControl.items[selected];
        }

        public int GetSelectedIndex()
        {
            return segmentedControl.selected;
        }

        public void Disable()
        {
            segmentedControl.Disable();
            // underline exists only on Android, so it is touched only there.
            if (Device.RuntimePlatform == "Android")
            {
                underline.Opacity = 0.25;
            }
        }

        public void Enable()
        {
            segmentedControl.Enable();
            if (Device.RuntimePlatform == "Android")
            {
                underline.Opacity = 1.0;
            }
        }
    }
}
