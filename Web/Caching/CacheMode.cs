/*
 * Flags for where a cached result is kept; Memory and Disk combine as 3.
 */
using System;
#pragma warning disable 1591

namespace Syvevia.Web.Caching {
    [Flags]
    public enum CacheMode {
        None = 0,
        Memory = 1,
        Disk = 2,
    }
}
