/*
 * A label that acts as a button: other code calls TriggerTapped, which forwards the tap to any
 * Tapped subscribers.
 */
using System;

using Xamarin.Forms;

namespace GarriNia
{
    public class Gesture_Button : Label
    {
        public event EventHandler Tapped;  

        public Gesture_Button()
        {
            // Only iOS gets the named font; on the other platforms, null leaves the default font.
            this.FontFamily = Device.OnPlatform<string>("EvtalinIconFont", null, null);    // 设定按钮字体为特定字体，解决按钮上的图标乱码问题
        }

        public void TriggerTapped()
        {
            if (Tapped != null)
            {
                Tapped(this, EventArgs.Empty);
            }
        }
    }
}
