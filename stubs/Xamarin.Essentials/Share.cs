/*
 * Stand-in for Xamarin.Essentials.Share on the stand-in phone: a text share request goes to the
 * phone's share sheet, which listens on Requested.
 */
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        // The phone's share sheet; not part of the package.
        public static event Action<ShareTextRequest> Requested;

        public static Task RequestAsync(ShareTextRequest request)
        {
            Requested?.Invoke(request);
            return Task.CompletedTask;
        }
    }

    // The app is compiled against the package, where Title belongs to this base class.
    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
    }
}
