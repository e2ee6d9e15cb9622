/*
 * Integration tests against the older sample application under /syvevia, run through Host, so the
 * sample host must already be serving. They check the order of the stylesheet and script tags on
 * the sample page. They check that UserService accepts JSON and form posts and gzips when asked.
 * They check that methods lacking the data service attribute answer 404.
 */
using System.Net;
using Xunit;

namespace Syvevia.Tests
{
    /// <summary>
    /// The jobs of the old Syvevia sample application (Samples) at /syvevia, through the running host.
    /// </summary>
    public class SyveviaSampleTests
    {
        [Fact]
        public void PageListsCssThenConfiguredPageAndOwnScripts()
        {
            var html = Host.Text(Host.Get("/syvevia/DataServiceSample.aspx?js=/scripts/page.js"));

            // Line endings are normalized so that the exact tag sequence matches on either newline
            // style. The js query value appears between common.js and sample.js.
            Assert.Contains(
                "<link href=\"/syvevia/styles/common.css\" rel=\"stylesheet\" type=\"text/css\"/>\n" +
                "<link href=\"/syvevia/styles/sample.css\" rel=\"stylesheet\" type=\"text/css\"/>\n" +
                "<script src=\"/syvevia/scripts/common.js\" type=\"text/javascript\"></script>\n" +
                "<script src=\"/syvevia/scripts/page.js\" type=\"text/javascript\"></script>\n" +
                "<script src=\"/syvevia/scripts/sample.js\" type=\"text/javascript\"></script>\n", html.Replace("\r\n", "\n"));
            // An ampersand in the js value must be HTML-encoded as &amp; inside the src attribute.
            Assert.Contains("<script src=\"/syvevia/scripts/a&amp;b.js\"", Host.Text(Host.Get("/syvevia/DataServiceSample.aspx?js=/scripts/a%26b.js")));
        }

        [Fact]
        public void DataServiceTakesJsonOrFormAndGzipsWhenAccepted()
        {
            const string service = "/syvevia/DataServices/UserService.ashx/SayHi";

            Assert.Equal("\"Hi Cy! Thanks for trying my components\"", Host.Text(Host.Post(service, "{\"Name\":\"Cy\"}", "application/json")));
            Assert.Equal("\"Hi Bob! Thanks for trying my components\"", Host.Text(Host.Post(service, "Name=Bob", "application/x-www-form-urlencoded")));
            // A form post without Name still calls SayHi, and the greeting has an empty name.
            Assert.Equal("\"Hi ! Thanks for trying my components\"", Host.Text(Host.Post(service, "Age=9", "application/x-www-form-urlencoded")));

            var gzipped = Host.Post(service, "Name=Bob", "application/x-www-form-urlencoded", gzip: true);
            Assert.Contains("gzip", gzipped.Content.Headers.ContentEncoding);
            // After gunzipping, the same greeting comes back, so compression changes only the
            // encoding.
            Assert.Equal("\"Hi Bob! Thanks for trying my components\"", Host.Gunzip(gzipped));
        }

        [Fact]
        public void DataServiceAnswersNotFoundForMethodsWithoutItsAttribute()
        {
            Assert.Equal(HttpStatusCode.NotFound, Host.Status("/syvevia/DataServices/UserService.ashx/ToString"));
        }
    }
}
