/*
 * Android IStatusBar that sets the fullscreen window flag and the light-status-bar UI flag on the
 * current activity's window, and does nothing when there is no activity.
 */
using Android.App;
using Android.Views;
using GarriNia.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(StatusBar_Droid))]

namespace GarriNia.Droid
{
    public class StatusBar_Droid : IStatusBar
    {
        static Window MainWindow
        {
            get { return (Xamarin.Forms.Forms.Context as Activity)?.Window; }
        }

        public void HideStatusBar()
        {
            MainWindow?.AddFlags(WindowManagerFlags.Fullscreen);
        }

        public void ShowStatusBar()
        {
            MainWindow?.ClearFlags(WindowManagerFlags.Fullscreen);
        }

        // dark icons, for a light status bar
        public void SetStatusBarDark()
        {
            SetLightStatusBar(true);
        }

        // light icons, for a dark status bar
        public void SetStatusBarLight()
        {
            SetLightStatusBar(false);
        }

        static void SetLightStatusBar(bool light)
        {
            var decorView = MainWindow?.DecorView;
            if (decorView == null)
            {
                return;
            }

            var flags = (SystemUiFlags)decorView.SystemUiVisibility;
            // Only the LightStatusBar bit changes, and the other visibility flags, such as the
            // fullscreen ones, are kept. The casts bridge the two enum types used by the property
            // and the flags.
            flags = light ? flags | SystemUiFlags.LightStatusBar : flags & ~SystemUiFlags.LightStatusBar;
            decorView.SystemUiVisibility = (StatusBarVisibility)flags;
        }
    }
}
