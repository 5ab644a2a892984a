/*
 * Holds the email subject, email body, video URL and page URL that GetDataForSharing fills from
 * the API's share response.
 */
using Xamarin.Forms;

namespace GarriNia
{
    public class ShareVideoData
    {

        public string EmailBody { get; set; }
        public string EmailSubject { get; set; }
        public string VideoUrl { get; set; }
        public string PageUrl { get; set; }
        public ShareVideoData()
        {
        }
    }
}
