using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Caching;
using Syvevia.Compression;

namespace Syvevia.Web.Caching
{
    /// <summary>
    /// Relies on default implementation of file and in-memory caching, CacheProvider, to serve cached responses. Implement your
    /// own class to provide an alternative caching algorithm to the system.
    /// </summary>
    public class CacheProvider : ICacheProvider
    {
        /// <summary>
        /// Suffix of every disk cache file; the part of the name before it is the cache key.
        /// </summary>
        private const string CACHE_EXT = ".cache";

        /// <summary>
        /// Constructs a new CacheProvider.
        /// </summary>
        public CacheProvider()
        {
        }

        /// <summary>
        /// Gets the default cache directory relative to your application's root directory. This defaults to "~/__syveviawebcache".
        /// </summary>
        public virtual string DefaultCacheDirectory
        {
            // A "~/" path, turned into a folder with Server.MapPath.
            get { return "~/__syveviawebcache"; }
        }

        /// <summary>
        /// Gets the content of the cache using specified client's cache key.
        /// </summary>
        /// <param name="cacheKey">A unique client cache identifier.</param>
        /// <param name="context">The HTTP context object of the request.</param>
        /// <param name="setting">The method's cache settings.</param>
        /// <returns>A HTTP response content in compressed data.</returns>
        public virtual byte[] GetCache(string cacheKey, HttpContext context, ICacheSetting setting)
        {
            var mode = setting.CacheMode;
            byte[] cachedData = null;

            // CacheMode is tested as flags. Memory is tried first and disk only on a memory miss;
            // the result is null when neither store holds the key.
            if ((mode & CacheMode.Memory) == CacheMode.Memory)
            {
                cachedData = GetCacheFromMemory(cacheKey, context.Cache);
            }

            // A disk hit is not copied back into memory.
            if (cachedData == null && (mode & CacheMode.Disk) == CacheMode.Disk)
            {
                cachedData = GetCacheFromDisk(cacheKey, context, setting);
            }

            return cachedData;
        }

        /// <summary>
        /// Removes the content of the cache using the specified client's cache key. This removes the content from the filesystem and/or memory
        /// depending on its setting.
        /// </summary>
        /// <param name="cacheKey">A unique client cache identifier.</param>
        /// <param name="context">The HTTP context of the request.</param>
        /// <param name="cacheDirectory">The location of the cache files.</param>
        public virtual void RemoveCache(string cacheKey, HttpContext context, string cacheDirectory)
        {
            // Both stores are cleared whatever the mode. Removing a key that is not there does
            // nothing.
            context.Cache.Remove(cacheKey);

            // cacheDirectory must be the folder the item was written to, or the file is not found.
            string path = GetFilePath(cacheKey, context.Server.MapPath(cacheDirectory));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Inserts the cache of the response into the server cache, memory.
        /// </summary>
        /// <param name="cacheKey">A unique client cache identifier.</param>
        /// <param name="item">A HTTP response content to cache in compressed data.</param>
        /// <param name="context">The HTTP context object of the request.</param>
        /// <param name="setting">The method's cache settings.</param>
        public virtual void InsertCache(string cacheKey, byte[] item, HttpContext context, ICacheSetting setting)
        {
            var mode = setting.CacheMode;
            if ((mode & CacheMode.Memory) == CacheMode.Memory)
            {
                InsertCacheToMemory(cacheKey, item, context, setting);
            }

            // With both flags set, the same bytes go to both stores.
            if ((mode & CacheMode.Disk) == CacheMode.Disk)
            {
                InsertCacheToDisk(cacheKey, item, context, setting);
            }
        }

        /// <summary>
        /// Gets the cache reference key for the cached data from remote procedure call.
        /// </summary>
        /// <param name="paramList">A list of parameters passed from remote procedure call.</param>
        /// <param name="fullTypeName">The full type name of the procedure handler.</param>
        /// <param name="methodName">The called procedure handler's method name.</param>
        /// <param name="encoding">Types of content encoding that the client identified.</param>
        /// <param name="keys">A predefined list of parameters.</param>
        public virtual string GetCacheKey(Dictionary<string, string> paramList, string fullTypeName, string methodName, CompressionEncoding encoding, string[] keys)
        {
            // With keys, only those parameters appear, in keys order, with names as given and
            // values URL-encoded. A key missing from paramList gives "key=" with nothing after it.
            if (keys != null)
            {
                int keyCount = keys.Length;
                // Twenty characters per parameter is only a capacity guess.
                var sb = new StringBuilder(keyCount * 20);
                sb.Append(fullTypeName);
                sb.Append('.');
                sb.Append(methodName);

                for (int i = 0; i < keyCount; i++)
                {
                    string key = keys[i];

                    sb.Append('&');
                    sb.Append(key);
                    sb.Append('=');
                    sb.Append(HttpUtility.UrlEncode(paramList.ContainsKey(key) ? paramList[key] : null));
                }

                // The encoding is part of the key because compressed and plain bodies differ, e.g.
                // "Samples.UserService.GetUser&Id=1&ce=GZip".
                sb.Append("&ce=");
                sb.Append(encoding);

                return sb.ToString();
            }

            // Without keys, every parameter is used, with names and values URL-encoded, in
            // enumeration order. The same parameters sent in another order give another key.
            int count = paramList.Count;
            var stringBuilder = new StringBuilder(count * 20);
            stringBuilder.Append(fullTypeName);
            stringBuilder.Append('.');
            stringBuilder.Append(methodName);

            foreach (var param in paramList)
            {
                stringBuilder.Append('&');
                stringBuilder.Append(HttpUtility.UrlEncode(param.Key));
                stringBuilder.Append('=');
                stringBuilder.Append(HttpUtility.UrlEncode(param.Value));
            }

            stringBuilder.Append("&ce=");
            stringBuilder.Append(encoding);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the cache reference key for the cached data from remote procedure call.
        /// </summary>
        /// <param name="paramList">A list of parameters passed from remote procedure call.</param>
        /// <param name="fullTypeName">The full type name of the procedure handler.</param>
        /// <param name="methodName">The called procedure handler's method name.</param>
        /// <param name="encoding">Types of content encoding that the client identified.</param>
        /// <param name="keys">A predefined list of parameters.</param>
        public virtual string GetCacheKey(NameValueCollection paramList, string fullTypeName, string methodName, CompressionEncoding encoding, string[] keys)
        {
            if (keys != null)
            {
                int keyCount = keys.Length;
                var sb = new StringBuilder(keyCount * 20);
                sb.Append(fullTypeName);
                sb.Append('.');
                sb.Append(methodName);

                for (int i = 0; i < keyCount; i++)
                {
                    string key = keys[i];

                    sb.Append('&');
                    sb.Append(key);
                    sb.Append('=');
                    // The indexer returns null for a missing name, which gives an empty value.
                    sb.Append(HttpUtility.UrlEncode(paramList[key]));
                }

                sb.Append("&ce=");
                sb.Append(encoding);

                return sb.ToString();
            }

            int count = paramList.Count;
            var stringBuilder = new StringBuilder(count * 20);
            stringBuilder.Append(fullTypeName);
            stringBuilder.Append('.');
            stringBuilder.Append(methodName);

            for (int i = 0; i < count; i++)
            {
                string key = paramList.GetKey(i);

                stringBuilder.Append('&');
                stringBuilder.Append(HttpUtility.UrlEncode(key));
                stringBuilder.Append('=');
                // Get(i) joins repeated values with commas, so "Id=1&Id=2" becomes "Id=1%2c2".
                stringBuilder.Append(HttpUtility.UrlEncode(paramList.Get(i)));
            }

            stringBuilder.Append("&ce=");
            stringBuilder.Append(encoding);

            return stringBuilder.ToString();
        }

        private byte[] GetCacheFromMemory(string cacheKey, Cache cache)
        {
            return cache[cacheKey] as byte[];
        }

        private byte[] GetCacheFromDisk(string cacheKey, HttpContext context, ICacheSetting setting)
        {
            string directory = context.Server.MapPath(setting.CacheDirectory);

            if (Directory.Exists(directory))
            {
                // Encoded values turn '/' into %2f, so a value does not split the file name into
                // subfolders.
                var file = new FileInfo(GetFilePath(cacheKey, directory));

                if (file.Exists)
                {
                    var stream = file.OpenRead();

                    // The whole file is read into one buffer sized from its length.
                    int length = (int)stream.Length;

                    var buffer = new byte[length];
                    try
                    {
                        stream.Read(buffer, 0, length);
                    }
                    finally
                    {
                        stream.Close();
                    }

                    return buffer;
                }
            }

            return null;
        }

        private void InsertCacheToDisk(string cacheKey, byte[] item, HttpContext context, ICacheSetting setting)
        {
            string cacheLocation = setting.CacheDirectory;
            string directory = context.Server.MapPath(cacheLocation);
            string path = GetFilePath(cacheKey, directory);

            // The folder is created on the first write.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var file = new FileInfo(path);
            // An existing file is kept, not overwritten. It stays until RemoveCache deletes it,
            // since nothing here expires disk entries.
            if (!file.Exists)
            {
                var stream = file.Create();
                try
                {
                    stream.Write(item, 0, item.Length);
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        private void InsertCacheToMemory(string cacheKey, byte[] item, HttpContext context, ICacheSetting setting)
        {
            // A duration of 0 stores nothing in memory; the disk write does not look at the
            // duration.
            if (setting.CacheDuration != 0)
            {
                if (setting.UseSlidingCache)
                {
                    // Sliding: the entry lives while it is read at least once per CacheDuration
                    // seconds, e.g. it goes 60 s after its last read.
                    context.Cache.Insert(cacheKey, item, null, Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(setting.CacheDuration), setting.CacheItemPriority, null);
                }
                else
                {
                    // Absolute: the entry expires CacheDuration seconds after insertion, whether
                    // it is read or not.
                    context.Cache.Insert(cacheKey, item, null, DateTime.UtcNow.AddSeconds(setting.CacheDuration), Cache.NoSlidingExpiration, setting.CacheItemPriority, null);
                }
            }
        }

        private string GetFilePath(string cacheKey, string dir)
        {
            // E.g. key "T.M&Id=1&ce=None" in folder D gives D\T.M&Id=1&ce=None.cache.
            return Path.Combine(dir, cacheKey + CACHE_EXT);
        }
    }
}
