/*
 * Settings that decide how long and where a cached result is kept, and which parameters form its
 * key.
 */
using System.Web.Caching;

namespace Syvevia.Web.Caching {
    public interface ICacheSetting {
        double  CacheDuration { get; set; }
        bool UseSlidingCache { get; set; }
        CacheMode CacheMode { get; set; }
        CacheItemPriority CacheItemPriority { get; set; }
        string CacheDirectory { get; set; }
        string[] CacheKeyElements { get; set; }
    }
}
