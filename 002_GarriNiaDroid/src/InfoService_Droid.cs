/*
 * Android IInfoService registered with DependencyService. It reports screen size in
 * device-independent units from the app's display metrics, sets orientation locks on the current
 * activity, reads connectivity from the capabilities of the active network, and returns zero safe
 * areas.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using GarriNia.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(InfoService_Droid))]

namespace GarriNia.Droid
{
    public class InfoService_Droid : IInfoService
    {
        static Context AppContext
        {
            get { return Application.Context; }
        }

        static Activity CurrentActivity
        {
            // Null when Forms.Context is not an Activity; SetOrientation then does nothing.
            get { return Xamarin.Forms.Forms.Context as Activity; }
        }

        public string AppVersionName
        {
            get { return AppContext.PackageManager.GetPackageInfo(AppContext.PackageName, 0).VersionName; }
        }

        // in device-independent units; the height leaves out the status bar, as MainActivity measures it
        public double DeviceScreenWidth
        {
            get
            {
                var metrics = AppContext.Resources.DisplayMetrics;
                // Pixels over density: 1080 px at density 2.75 gives about 392.7.
                return metrics.WidthPixels / metrics.Density;
            }
        }

        public double DeviceScreenHeight
        {
            get
            {
                var metrics = AppContext.Resources.DisplayMetrics;
                // Uses MainActivity.ContentHeight once it is positive, else the full display
                // height. Constants reads this once, so the value at its first use is the one
                // kept.
                int height = MainActivity.ContentHeight > 0 ? MainActivity.ContentHeight : metrics.HeightPixels;
                return height / metrics.Density;
            }
        }

        public void SetLandscapeSupport()
        {
            // Unspecified lets the system pick the orientation again. RemoveLandscapeSupport and
            // ForcePortrait both lock portrait.
            SetOrientation(ScreenOrientation.Unspecified);
        }

        public void RemoveLandscapeSupport()
        {
            SetOrientation(ScreenOrientation.Portrait);
        }

        public void ForceLandscape()
        {
            // SensorLandscape allows either landscape side, following the sensor.
            SetOrientation(ScreenOrientation.SensorLandscape);
        }

        public void ForcePortrait()
        {
            SetOrientation(ScreenOrientation.Portrait);
        }

        static void SetOrientation(ScreenOrientation orientation)
        {
            var activity = CurrentActivity;
            if (activity != null)
            {
                activity.RequestedOrientation = orientation;
            }
        }

        public DeviceOrientations GetOrientation()
        {
            switch (AppContext.Resources.Configuration.Orientation)
            {
                case Orientation.Landscape:
                    return DeviceOrientations.Landscape;
                case Orientation.Portrait:
                    return DeviceOrientations.Portrait;
                default:
                    // Square and undefined configurations map to Undefined.
                    return DeviceOrientations.Undefined;
            }
        }

        public bool HasNetworkConnection()
        {
            var capabilities = ActiveNetworkCapabilities();
            // Checks only the Internet capability of the active network; a missing manager, active
            // network or capabilities object gives false.
            return capabilities != null && capabilities.HasCapability(NetCapability.Internet);
        }

        public bool HasWifiConnection()
        {
            var capabilities = ActiveNetworkCapabilities();
            // True for a Wi-Fi transport whether or not it reaches the internet.
            return capabilities != null && capabilities.HasTransport(TransportType.Wifi);
        }

        static NetworkCapabilities ActiveNetworkCapabilities()
        {
            var manager = (ConnectivityManager)AppContext.GetSystemService(Context.ConnectivityService);
            var network = manager?.ActiveNetwork;
            return network == null ? null : manager.GetNetworkCapabilities(network);
        }

        public double GetSafeAreaTop()
        {
            // Android reports no safe area, so Constants.TOOLBAR_HEIGHT is 56 here.
            return 0;
        }

        public double GetSafeAreaBottom()
        {
            return 0;
        }
    }
}
