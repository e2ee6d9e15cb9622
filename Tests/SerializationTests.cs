/*
 * In-process unit tests of the parsing, mapping and cache-key rules beneath the data service; they
 * do not need the host. A private DataService subclass exposes the plugins that the default
 * constructor creates, and one shared instance serves every test. The mapping tests feed the Visit
 * signature (uint, Address, bool) to both resolvers. This exercises both primitive conversion and
 * JSON object deserialization.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Syvevia.Compression;
using Syvevia.Serialization;
using Syvevia.Serialization.Json;
using Syvevia.Web;
using Syvevia.Web.Caching;
using Xunit;

namespace Syvevia.Tests
{
    /// <summary>
    /// The rules under the data service, reached through the plugins that <see cref="DataService"/>'s default constructor creates.
    /// </summary>
    public class SerializationTests
    {
        private class DefaultPlugins : DataService
        {
            public IJsonParameterSerializer ParameterSerializer { get { return JsonParameterSerializer; } }
            public IJsonSerializer Serializer { get { return JsonSerializer; } }
            public IParameterMappingResolver FormResolver { get { return ParameterMappingResolver; } }
            public IJsonParameterMappingResolver JsonResolver { get { return JsonParameterMappingResolver; } }
            public ICacheProvider CacheKeys { get { return CacheProvider; } }
        }

        /// <summary>
        /// The non-primitive parameter type, which the resolvers deserialize from JSON text.
        /// </summary>
        public class Address
        {
            public string City { get; set; }
            public int Zip { get; set; }
        }

        private class Sample
        {
            public void Visit(uint id, Address address, bool active) { }
        }

        private static readonly DefaultPlugins Plugins = new DefaultPlugins();
        /// <summary>
        /// The parameters run in the order id, address, active, and the mapping tests check results
        /// by these positions.
        /// </summary>
        private static readonly System.Reflection.ParameterInfo[] VisitParameters = typeof(Sample).GetMethod("Visit").GetParameters();

        [Fact]
        public void JsonParametersSplitAtTheTopLevelKeepingNestedObjectsAsJson()
        {
            // The count of 3 matches the number of top-level properties in the JSON.
            var pairs = Plugins.ParameterSerializer.Deserialize("{\"id\":7,\"address\":{\"City\":\"Oslo\",\"Zip\":150},\"active\":true}", 3);

            Assert.Equal(new[] { "id", "address", "active" }, pairs.Keys);
            Assert.Equal("7", pairs["id"]);
            Assert.Equal("{\"City\":\"Oslo\",\"Zip\":150}", pairs["address"]);
            // Scalars come back as .NET strings, so true becomes "True". The nested object keeps
            // its exact JSON text.
            Assert.Equal("True", pairs["active"]);

            // An array, and an object holding escaped quotes and a null member, must survive as
            // their exact JSON text. The date string comes back unquoted and unchanged.
            pairs = Plugins.ParameterSerializer.Deserialize("{\"ids\":[1,2],\"since\":\"2024-05-01T10:00:00\",\"address\":{\"City\":\"St \\\"Ives\\\"\",\"Open\":true,\"Note\":null}}", 3);

            Assert.Equal("[1,2]", pairs["ids"]);
            Assert.Equal("2024-05-01T10:00:00", pairs["since"]);
            Assert.Equal("{\"City\":\"St \\\"Ives\\\"\",\"Open\":true,\"Note\":null}", pairs["address"]);
        }

        [Fact]
        public void FormParametersMapByNameToPrimitivesAndJsonTypes()
        {
            // The keys are in a different order from Visit's parameters, which shows that mapping
            // is by name and not by position.
            var form = new NameValueCollection { { "active", "false" }, { "address", "{\"City\":\"Bergen\",\"Zip\":5003}" }, { "id", "12" } };

            var args = Plugins.FormResolver.Map(form, VisitParameters);

            // "12" becomes 12u because the uint parameter is converted through its own TypeCode.
            Assert.Equal(12u, args[0]);
            var address = Assert.IsType<Address>(args[1]);
            Assert.Equal("Bergen", address.City);
            Assert.Equal(5003, address.Zip);
            Assert.Equal(false, args[2]);
        }

        [Fact]
        public void JsonParametersMapByNameToPrimitivesAndJsonTypes()
        {
            // The JSON pairs from the parameter serializer feed straight into the JSON resolver,
            // as the data service chains them.
            var pairs = Plugins.ParameterSerializer.Deserialize("{\"active\":true,\"id\":3,\"address\":{\"City\":\"Oslo\",\"Zip\":150}}", 3);

            var args = Plugins.JsonResolver.Map(pairs, VisitParameters, Plugins.Serializer);

            Assert.Equal(3u, args[0]);
            Assert.Equal("Oslo", Assert.IsType<Address>(args[1]).City);
            Assert.Equal(true, args[2]);
        }

        [Fact]
        public void CacheKeyHoldsEveryParameterOrOnlyTheCacheKeyElements()
        {
            var query = new NameValueCollection { { "Id", "1" }, { "q", "a b" } };
            var json = new Dictionary<string, string> { { "Id", "1" }, { "q", "a b" } };
            const string type = "Samples.UserService";

            // The key is the type name, a dot and the method name. Each parameter follows as
            // &name=value in the given order, URL-encoded, so a space becomes +. The key ends with
            // &ce= and the encoding name. The query and dictionary overloads give the same key.
            Assert.Equal("Samples.UserService.GetUser&Id=1&q=a+b&ce=GZip", Plugins.CacheKeys.GetCacheKey(query, type, "GetUser", CompressionEncoding.GZip, null));
            Assert.Equal("Samples.UserService.GetUser&Id=1&q=a+b&ce=None", Plugins.CacheKeys.GetCacheKey(json, type, "GetUser", CompressionEncoding.None, null));
            // With a cache-key element list, only the named parameters go into the key.
            Assert.Equal("Samples.UserService.GetUser&Id=1&ce=None", Plugins.CacheKeys.GetCacheKey(query, type, "GetUser", CompressionEncoding.None, new[] { "Id" }));
            Assert.Equal("Samples.UserService.GetUser&Id=1&ce=None", Plugins.CacheKeys.GetCacheKey(json, type, "GetUser", CompressionEncoding.None, new[] { "Id" }));

            // A slash in a name or a value is encoded as lowercase %2f, so the key holds no slash.
            var paths = new NameValueCollection { { "Id", "a/b" }, { "c/d", "1" } };
            Assert.Equal("Samples.UserService.GetUser&Id=a%2fb&c%2fd=1&ce=None", Plugins.CacheKeys.GetCacheKey(paths, type, "GetUser", CompressionEncoding.None, null));
            Assert.Equal("Samples.UserService.GetUser&Id=a%2fb&ce=None", Plugins.CacheKeys.GetCacheKey(paths, type, "GetUser", CompressionEncoding.None, new[] { "Id" }));
            Assert.Equal("Samples.UserService.GetUser&c%2fd=1&ce=None", Plugins.CacheKeys.GetCacheKey(new Dictionary<string, string> { { "c/d", "1" } }, type, "GetUser", CompressionEncoding.None, null));
        }
    }
}
