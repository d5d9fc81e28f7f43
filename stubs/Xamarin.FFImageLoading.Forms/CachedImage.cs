// Stand-in for Xamarin.FFImageLoading.Forms (not served here): a plain Forms Image with the caching options
// kept as values.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public TimeSpan? CacheDuration { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
        public bool? BitmapOptimizations { get; set; }
    }
}
