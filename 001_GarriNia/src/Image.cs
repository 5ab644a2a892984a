/*
 * Makes the app's Image control a CachedImage, so images load through FFImageLoading's cache.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace GarriNia
{
    public class Image : CachedImage
    {
        public Image()
        {
        }
    }
}
