/*
 * Contract for a byte-array cache keyed by strings. A key is built from the request parameters,
 * the type and method names, the response encoding and the chosen key elements. That key is then
 * used to read, insert or remove the payload under a cache setting or directory.
 */
using System.Collections.Specialized;
using System.Web;
using Syvevia.Compression;
using System.Collections.Generic;

namespace Syvevia.Web.Caching {
    public interface ICacheProvider  {
        string GetCacheKey(Dictionary<string,string> paramList, string fullTypeName, string methodName, CompressionEncoding encoding, string[] keys);
        string GetCacheKey(NameValueCollection paramList, string fullTypeName, string methodName, CompressionEncoding encoding, string[] keys);
        byte[] GetCache(string cacheKey, HttpContext context, ICacheSetting setting);
        void InsertCache(string cacheKey,byte[] item,HttpContext context, ICacheSetting setting);
        void RemoveCache(string cacheKey, HttpContext context, string cacheDirectory);
        string DefaultCacheDirectory { get; }
    }
}
