/*
 * Declares the analytics events the app reports: page views, video selection and download, errors
 * and search queries.
 */
namespace GarriNia
{
    public interface IAnalyticsService
    {
        void LogPageViewed(string pageName);
        void LogVideoSelected(string videoTitle);
        void LogVideoDownloaded(string videoTitle, bool hasWifi);
        void LogErrorOccurred(string errorType, string errorMessage);
        void LogSearchQueried(string query);
    }
}
