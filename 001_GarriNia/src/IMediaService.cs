/*
 * Contract for platform phone calls, emails, opening URLs and checking whether a URL is reachable.
 */
namespace GarriNia
{
    public interface IMediaService
    {
        void CallPhoneNumber(string number);
        void SendEmail(string address, string subject = "", string message = "");
        void OpenUrl(string url);
        bool IsUrlReachable(string url);
    }
}
