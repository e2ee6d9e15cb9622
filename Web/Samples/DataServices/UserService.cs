/*
 * Sample data service with three attributed methods: one returns a fixed user as JSON, one returns
 * a greeting as XML, and one removes a cached entry. RemoveCache builds a key from GetUser's
 * method name and an Id parameter, then deletes that entry from the cache provider.
 */
using System.Collections.Generic;

using Syvevia.Web;

namespace Syvevia.Web.Samples.DataServices
{
    /// <summary>
    /// This is an example of how to create an Syvevia.NET data service.
    /// </summary>
    public class UserService : AsyncDataService
    {
        /// <summary>
        /// Memory and Disk are combined with bitwise OR, so both cache modes are requested.
        /// </summary>
        [DataServiceMethod(CacheDuration=3600, ResponseContentType = HttpResponseContentType.Json, CacheMode = Caching.CacheMode.Memory | Caching.CacheMode.Disk)]
        public User GetUser(uint Id)
        {
            //here is just a dummy test
            User user = new User();
            // Only Id comes from the caller; the other fields are fixed sample values.
            user.Id = Id;
            user.Name = "Jordan Example";
            user.Job = "student";
            user.School = "Riverside Academy";

            return user;
        }

        [DataServiceMethod(ResponseContentType = HttpResponseContentType.Xml, CacheMode = Caching.CacheMode.Memory, CacheDuration = 3600)]
        public string SayHi(string Name)
        {
            // A null Name concatenates as empty, giving "Hi ! Thanks for using Syvevia.NET".
            return "Hi " + Name + "! Thanks for using Syvevia.NET";
        }

        /// <summary>
        /// Remove cache
        /// </summary>
        [DataServiceMethod]
        public void RemoveCache()
        {
            Dictionary<string, string> paramList = new Dictionary<string, string>();
            // The "Id" key matches GetUser's parameter name, and the value "1" targets only the
            // entry for user 1.
            paramList.Add("Id", "1");
      
            string clientCacheKey = this.CacheProvider.GetCacheKey(paramList, this.FullTypeName, "GetUser", this.CompressionEncoding, null);
            // The key is passed with the default cache directory, so the removal looks in that
            // directory.
            this.CacheProvider.RemoveCache(clientCacheKey, this.Context, this.CacheProvider.DefaultCacheDirectory);
        }
    }

    public class User
    {
        public uint Id{get;set;}

        public string Name { get; set; }

        public string Job { get; set; }

        public string School { get; set; }
    }
}
