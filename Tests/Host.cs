/*
 * Blocking HTTP helpers that the integration tests use to call the running sample host. Get and
 * Post build a request on the configured base URL and pass it through Send. Send can ask for gzip
 * and throws on any non-success status. Status skips that check so tests can see error codes. Text
 * and Gunzip read a body, and Root finds the project folder by walking up from the test binaries.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Syvevia.Tests
{
    /// <summary>
    /// Talks to the sample applications that ./start.sh serves; SYVEVIA_URL names the host (default http://127.0.0.1:8080).
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Automatic decompression is off, so tests see the raw gzip bytes and the Content-Encoding
        /// header and must call Gunzip themselves.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None });

        /// <summary>
        /// A trailing slash is trimmed because every path passed in begins with one.
        /// </summary>
        public static readonly string Url = (Environment.GetEnvironmentVariable("SYVEVIA_URL") ?? "http://127.0.0.1:8080").TrimEnd('/');

        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        public static HttpResponseMessage Get(string path, bool gzip = false)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, Url + path), gzip);
        }

        public static HttpResponseMessage Post(string path, string body, string contentType, bool gzip = false)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, Url + path) { Content = new StringContent(body, Encoding.UTF8, contentType) }, gzip);
        }

        public static HttpStatusCode Status(string path)
        {
            return Client.GetAsync(Url + path).Result.StatusCode;
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Reads a gzip body, failing where it is not gzip.
        /// </summary>
        public static string Gunzip(HttpResponseMessage response)
        {
            var body = new GZipStream(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result), CompressionMode.Decompress);
            return new StreamReader(body).ReadToEnd();
        }

        private static HttpResponseMessage Send(HttpRequestMessage request, bool gzip)
        {
            if (gzip)
            {
                request.Headers.Add("Accept-Encoding", "gzip");
            }

            var response = Client.SendAsync(request).Result;
            // Throws for any non-success status, so Get and Post cannot be used to test 404s;
            // Status is used for that.
            response.EnsureSuccessStatusCode();
            return response;
        }

        private static string FindRoot(string dir)
        {
            // Climbs one directory per call until it finds a folder holding Syvevia.csproj. The
            // trailing separator is trimmed so that GetDirectoryName returns the parent and not
            // the same folder.
            return File.Exists(Path.Combine(dir, "Syvevia.csproj")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)));
        }
    }
}
