/*
 * Marks a method as a data service endpoint and carries its response and caching options, acting
 * as the ICacheSetting a cache provider reads. By default it has a JSON response, no compression,
 * a memory cache at normal priority, zero duration, absolute expiry and an empty cache directory.
 */
using System;
using System.Web.Caching;
using Syvevia.Web.Caching;

namespace Syvevia.Web{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
    [Serializable]
    public sealed class DataServiceMethodAttribute: Attribute, ICacheSetting {
        bool _enableCompression;
        string _cacheDir;

        double  _cacheDuration;
        bool _useSlidingCache;
        CacheMode _cacheMode;
        /// <summary>
        /// Not set in the constructor, so it stays null unless assigned.
        /// </summary>
        string[] _cacheKeyElements;
        CacheItemPriority _cacheItemPriority;

        HttpResponseContentType _responseContentType;

        public DataServiceMethodAttribute() {
            // Per the EnableCaching message below, caching is on only when this duration is
            // greater than 0.
            _cacheDuration = 0;
            _useSlidingCache = false;
            _responseContentType = HttpResponseContentType.Json;
            _cacheMode = CacheMode.Memory;
            _cacheItemPriority = CacheItemPriority.Normal;
            _cacheDir = string.Empty;
            _enableCompression = false;
        }

        #region Properties
        public bool EnableCompression {get {return _enableCompression;} set {_enableCompression = value;} }
        public string CacheDirectory { get { return _cacheDir; } set {_cacheDir = value;} }
        public HttpResponseContentType ResponseContentType { get { return _responseContentType; } set { _responseContentType = value; } }
        public bool UseSlidingCache { get { return _useSlidingCache; } set { _useSlidingCache = value; } }
        public double CacheDuration { get { return _cacheDuration; } set { _cacheDuration = value; } }

        /// <summary>
        /// Marked obsolete with error set to true, so any use of this property fails to compile.
        /// </summary>
        [Obsolete("Please set CacheDuration greater than 0 in order to enable caching",true)]
        public bool EnableCaching { get { return false; } }

        public CacheMode CacheMode { get { return _cacheMode; } set { _cacheMode = value; } }
        public string[] CacheKeyElements { get { return _cacheKeyElements; } set { _cacheKeyElements = value; } }
        public CacheItemPriority CacheItemPriority { get {return _cacheItemPriority;} set {_cacheItemPriority = value;} }
        #endregion
    }
}
