/*
 * Integration tests against the SyveviaWebSamples application at the host root. They cover how the
 * page head lists script groups through res.axd and plain stylesheet links. They cover how res.axd
 * joins files of the requested type and prefers a .min variant. They also cover UserService
 * answers by query string, form and JSON body, 404 for methods without the attribute, the disk
 * result cache, and the page compression module. Several tests read or write files under
 * Host.Root, so the host must serve the same checkout the tests run from.
 */
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Syvevia.Tests
{
    /// <summary>
    /// The jobs of the SyveviaWebSamples application (Web/Samples) at /, through the running host.
    /// </summary>
    public class SyveviaWebSamplesTests
    {
        private const string UserService = "/DataServices/UserService.ashx/";

        [Fact]
        public void PageHeadListsProcessedGroupsUnprocessedFilesAndThePageScript()
        {
            var html = Host.Text(Host.Get("/DataServiceSample.aspx?js=Scripts/extra.js"));
            // Only the head is searched, so matching tags elsewhere on the page do not count.
            var head = html.Substring(0, html.IndexOf("</head>"));

            Assert.Contains("<script type=\"text/javascript\" src=\"res.axd?t=js&p=~/Scripts/base.js&p=~/Scripts/app.js\"></script>", head);
            Assert.Contains("<script type=\"text/javascript\" src=\"res.axd?t=js&p=~/Scripts/page.js\"></script>", head);
            Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"/Styles/site.css\" />", head);
            Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"/Styles/print.css\" />", head);
            // The js query value becomes its own res.axd entry, with the slash after Scripts
            // encoded as %2f. The pattern allows other attributes before src.
            Assert.Matches("<script [^>]*src=\"res.axd\\?t=js&p=~/Scripts%2fextra.js\"", head);
        }

        [Fact]
        public void ResourceHandlerCombinesFilesPreferringMinifiedAndSkippingMissingOnes()
        {
            // The expected body is base.js followed by app.min.js. missing.js is left out without
            // an error, and app.js is replaced by its minified file.
            var js = Host.Get("/res.axd?t=js&p=~/Scripts/base.js&p=~/Scripts/missing.js&p=~/Scripts/app.js");
            Assert.Equal("application/x-javascript", js.Content.Headers.ContentType.MediaType);
            Assert.Equal(File.ReadAllText(Path.Combine(Host.Root, "Web/Samples/Scripts/base.js")) + File.ReadAllText(Path.Combine(Host.Root, "Web/Samples/Scripts/app.min.js")), Host.Text(js));

            // The two CSS files come back joined in request order, and gzipped because the request
            // accepted it.
            var css = Host.Get("/res.axd?t=css&p=~/Styles/site.css&p=~/Styles/print.css", gzip: true);
            Assert.Equal("text/css", css.Content.Headers.ContentType.MediaType);
            Assert.Contains("gzip", css.Content.Headers.ContentEncoding);
            Assert.Equal(File.ReadAllText(Path.Combine(Host.Root, "Web/Samples/Styles/site.css")) + File.ReadAllText(Path.Combine(Host.Root, "Web/Samples/Styles/print.css")), Host.Gunzip(css));
        }

        [Fact]
        public void ResourceHandlerServesOnlyFilesOfTheRequestedTypeAndTheirMinifiedForm()
        {
            var minified = Path.Combine(Host.Root, "Web/Samples/Styles/print.min.css");
            // A temporary print.min.css makes the handler serve it in place of print.css. The
            // finally block deletes it even when the assertion fails, so later tests see only the
            // plain file.
            File.WriteAllText(minified, "p{}");
            try
            {
                Assert.Equal("p{}", Host.Text(Host.Get("/res.axd?t=css&p=~/Styles/print.css")));
            }
            finally
            {
                File.Delete(minified);
            }

            // base.js is dropped from a css request, leaving only print.css.
            var css = Host.Text(Host.Get("/res.axd?t=css&p=~/Scripts/base.js&p=~/Styles/print.css"));
            Assert.Equal(File.ReadAllText(Path.Combine(Host.Root, "Web/Samples/Styles/print.css")), css);
        }

        [Fact]
        public void QueryStringCallAnswersJson()
        {
            var response = Host.Get(UserService + "GetUser?Id=1");

            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            Assert.Equal("{\"Id\":1,\"Name\":\"Jordan Example\",\"Job\":\"student\",\"School\":\"Riverside Academy\"}", Host.Text(response));
        }

        [Fact]
        public void FormCallAnswersXml()
        {
            var response = Host.Post(UserService + "SayHi", "Name=Ann", "application/x-www-form-urlencoded");

            // SayHi is declared as application/xml, while its body is the bare greeting text.
            Assert.Equal("application/xml", response.Content.Headers.ContentType.MediaType);
            Assert.Equal("Hi Ann! Thanks for using Syvevia.NET", Host.Text(response));
        }

        [Fact]
        public void JsonCallMapsItsParameters()
        {
            var response = Host.Post(UserService + "GetUser", "{\"Id\":2}", "application/json");

            Assert.Equal("{\"Id\":2,\"Name\":\"Jordan Example\",\"Job\":\"student\",\"School\":\"Riverside Academy\"}", Host.Text(response));
        }

        [Fact]
        public void MethodsWithoutTheDataServiceAttributeAreNotFound()
        {
            Assert.Equal(HttpStatusCode.NotFound, Host.Status(UserService + "ToString"));
        }

        [Fact]
        public void ResultsAreCachedOnDiskUntilRemoveCache()
        {
            // Each cache file is named by the cache key followed by .cache, inside the
            // __syveviawebcache folder.
            var cache = Path.Combine(Host.Root, "Web/Samples/__syveviawebcache/Syvevia.Web.Samples.DataServices.UserService.GetUser&Id=");
            Host.Get(UserService + "GetUser?Id=1");
            Host.Get(UserService + "GetUser?Id=2");
            Assert.True(File.Exists(cache + "1&ce=None.cache"));
            Assert.True(File.Exists(cache + "2&ce=None.cache"));

            // RemoveCache deletes only the Id=1 entry, and the Id=2 entry stays.
            Host.Get(UserService + "RemoveCache");

            Assert.False(File.Exists(cache + "1&ce=None.cache"));
            Assert.True(File.Exists(cache + "2&ce=None.cache"));
        }

        [Fact]
        public void CompressionModuleGzipsPagesOnlyWhenAccepted()
        {
            var gzipped = Host.Get("/DataServiceSample.aspx", gzip: true);
            Assert.Contains("gzip", gzipped.Content.Headers.ContentEncoding);
            Assert.Contains("<h1>Syvevia.NET data service sample</h1>", Host.Gunzip(gzipped));

            // Without Accept-Encoding, the page comes back uncompressed with no Content-Encoding.
            var plain = Host.Get("/DataServiceSample.aspx");
            Assert.Empty(plain.Content.Headers.ContentEncoding);
            Assert.Contains("<h1>Syvevia.NET data service sample</h1>", Host.Text(plain));
        }
    }
}
