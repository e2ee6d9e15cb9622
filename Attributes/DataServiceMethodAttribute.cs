/*
 * Holds caching settings for a method: whether to cache its result, how long, whether expiration
 * is sliding, and an input type. Only one instance is allowed per method. Each property is a plain
 * getter and setter over its field, so named arguments in an attribute usage override whatever the
 * chosen constructor stored.
 */
using System;

namespace Syvevia.Attributes
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class DataServiceMethodAttribute : Attribute
    {
        private bool _slidingCache;
        private double _cacheDuration;
        private bool _cacheResult;
        private Type _inputType;

        /// <summary>
        /// The defaults are no caching, a duration of 30, sliding expiration, and a null input
        /// type.
        /// </summary>
        public DataServiceMethodAttribute()
        {
            _cacheResult = false;
            _cacheDuration = 30;
            _slidingCache = true;
        }

        public DataServiceMethodAttribute(Type inputType,
                                            bool cacheResult,
                                            double slidingCacheDuration,
                                            double absoluteCacheDuration,
                                            bool slidingCache)
        {
            _cacheResult = cacheResult;
            _inputType = inputType;
            // Only one of the two durations is kept, picked by slidingCache; e.g. arguments (…,
            // 60, 600, false) store 600 and drop the 60.
            _cacheDuration = slidingCache ? slidingCacheDuration : absoluteCacheDuration;
            _slidingCache = slidingCache;
        }

        public bool SlidingCache
        {
            get
            {
                return _slidingCache;
            }
            set
            {
                _slidingCache = value;
            }
        }

        public double CacheDuration
        {
            get
            {
                return _cacheDuration;
            }
            set
            {
                _cacheDuration = value;
            }
        }

        public bool CacheResult
        {
            get
            {
                return _cacheResult;
            }
            set
            {
                _cacheResult = value;
            }
        }

        public Type InputType
        {
            get
            {
                return _inputType;
            }
            set
            {
                _inputType = value;
            }
        }
    }
}
