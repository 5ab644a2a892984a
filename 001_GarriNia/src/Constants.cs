/*
 * Layout sizes shared by the pages, read once from the platform IInfoService when the class is
 * first used, so that service must already be registered by then.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public static class Constants
    {
        public static readonly double DEVICE_WIDTH = DependencyService.Get<IInfoService>().DeviceScreenWidth;
        public static readonly double DEVICE_HEIGHT = DependencyService.Get<IInfoService>().DeviceScreenHeight;

        public static readonly double SAFE_AREA_TOP = DependencyService.Get<IInfoService>().GetSafeAreaTop();
        public static readonly double SAFE_AREA_BOTTOM = DependencyService.Get<IInfoService>().GetSafeAreaBottom();

        public static readonly double TOOLBAR_HEIGHT_WITHOUT_SAFEAREA = 56;
        /// <summary>
        /// On Android the safe-area top is 0, so this is 56.
        /// </summary>
        public static readonly double TOOLBAR_HEIGHT = TOOLBAR_HEIGHT_WITHOUT_SAFEAREA + SAFE_AREA_TOP;

        // height over width of a 16:9 video
        public static readonly double VIDEO_SIZE_RATIO = 9.0 / 16.0;
        public static readonly double VIDEO_THUMBNAIL_WIDTH = 128;
        /// <summary>
        /// 128 × 9/16 = 72.
        /// </summary>
        public static readonly double VIDEO_THUMBNAIL_HEIGHT = VIDEO_THUMBNAIL_WIDTH * VIDEO_SIZE_RATIO;

        public static double? _usableScreenHeight;
        public static double usableScreenHeight
        {
            // Falls back to DEVICE_HEIGHT until it is set; setting null restores the fallback.
            get { return _usableScreenHeight ?? DEVICE_HEIGHT; }
            set { _usableScreenHeight = value; }
        }
    }
}
