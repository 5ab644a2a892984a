/*
 * Sets up the Android app: starts UXCam, initialises Xamarin.Forms and the cached image renderer,
 * stores the screen height below the status bar, loads the shared App and locks to portrait. Three
 * Source Sans Pro typefaces then load from assets into static fields.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;

namespace GarriNia.Droid
{
    /// <summary>
    /// Declaring orientation and screen size changes keeps rotation from recreating the activity,
    /// so OnCreate's static setup is not rerun by rotation.
    /// </summary>
    [Activity(Label = "EvtalinTraining", MainLauncher = true, Icon = "@drawable/appicon", Theme = "@style/MyTheme", LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static Typeface semiBoldFont;
        public static Typeface blackFont;
        public static Typeface regularFont;

        public static int ContentHeight;

        protected override void OnCreate(Bundle bundle)
        {
            Com.UXCam.UXCam.StartWithKey("YOUR_UXCAM_APP_KEY");
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);

            Xamarin.Forms.Forms.Init(this, bundle);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);

            var statusBarHeightResourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            var statusBarHeightAndroid = 0;
            var windowHeightAndroid = 0;
            var displayHeightAndroid = 0;
            // If the status bar dimension is missing, ContentHeight keeps its prior value (zero at
            // first launch); otherwise, for example, 1920 pixels minus a 72-pixel bar gives 1848.
            if (statusBarHeightResourceId > 0)
            {
                statusBarHeightAndroid = Resources.GetDimensionPixelSize(statusBarHeightResourceId);
                windowHeightAndroid = Resources.DisplayMetrics.HeightPixels;
                displayHeightAndroid = windowHeightAndroid - statusBarHeightAndroid;
                ContentHeight = displayHeightAndroid;
            }

            LoadApplication(new App());
            RequestedOrientation = ScreenOrientation.Portrait;

            // Each typeface is read from the app's assets by file name into a static.
            semiBoldFont = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "SourceSansPro-Semibold.otf");
            blackFont = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "SourceSansPro-Black.otf");
            regularFont = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "SourceSansPro-Regular.otf");
        }
    }
}
