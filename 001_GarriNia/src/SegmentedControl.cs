/*
 * Selectable list of string segments that records the chosen index and reports changes, first to
 * an optional SegmentedControlWrapper and then to OnSelectionChanged subscribers. SelectItem
 * stores the index and then notifies. Disable dims and disables the view, which suppresses
 * notifications but still lets SelectItem change the stored index.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GarriNia
{
    public class SegmentedControl : View
    {
        public List<string> items;
        public int selected;

        SegmentedControlWrapper wrapper;

        public event EventHandler OnSelectionChanged;

        public SegmentedControl()
        {
            // The control starts with two items; callers replace or extend the public list.
            items = new List<string>();

            items.Add("One");
            items.Add("two");
        }

        public SegmentedControl(SegmentedControlWrapper parent)
            : this()
        {
            wrapper = parent;
        }

        public void SelectItem(int index)
        {
            this.selected = index;

            this.SelectionChanged();
        }

        public void SetWrapper(SegmentedControlWrapper parent)
        {
            wrapper = parent;
        }

        /// <summary>
        /// selected is never range-checked, so an index outside items throws
        /// ArgumentOutOfRangeException here.
        /// </summary>
        public string GetSelected()
        {
            return items[selected];
        }

        public void SelectionChanged()
        {
            if (!IsEnabled)
                return;

            if (wrapper != null)
                wrapper.SelectionChanged();

            if(this.OnSelectionChanged != null)
                this.OnSelectionChanged(this, EventArgs.Empty);
        }

        public void Disable()
        {
            this.Opacity = 0.25;
            this.IsEnabled = false;
        }

        public void Enable()
        {
            this.Opacity = 1.0;
            this.IsEnabled = true;
        }
    }
}
