/*
 * Stand-in for the Xamarin.FFImageLoading.Forms package, which no registry here serves: a
 * Xamarin.Forms Image does the loading, and its source is dropped from Forms' own image cache.
 */
using System.Threading.Tasks;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static Task InvalidateCache(ImageSource source, CacheType cacheType, bool removeSimilar)
        {
            var uriSource = source as UriImageSource;
            if (uriSource != null)
                uriSource.CachingEnabled = false;
            return Task.CompletedTask;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        // Forms' own image renderer draws a CachedImage, so there is nothing to set up.
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Disk
    }
}
