/*
 * String constants used as analytics event type names, so every caller sends the same spelling for
 * page views, video selection, downloads, errors and searches.
 */
namespace GarriNia
{
    public static class AnalyticsEventTypes
    {
        public static readonly string PageViewed = "page_viewed";
        public static readonly string VideoSelected = "video_selected";
        public static readonly string VideoDownloaded = "video_downloaded";
        public static readonly string ErrorLog = "error_log";
        public static readonly string SearchQueried = "search_quearied";
    }
}
