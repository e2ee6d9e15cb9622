using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using Syvevia.Utils;

namespace Syvevia.Web.Handlers
{
    /// <summary>
    /// Syvevia.Web's concatenating processing handler. Concatenates referenced client resources together in your web.config, pass-in
    /// proper parameters and this handler will serve you cached client files together.
    /// </summary>
    public sealed class ClientResourceHandler : IHttpHandler
    {
        #region Instance fields
        private HttpRequest _request;
        private HttpResponse _response;
        private HttpContext _context;
        #endregion

        #region IHttpHandler Members

        /// <summary>
        /// Each request overwrites the request, response and context fields, so one instance must
        /// never be shared between requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Serves client application files based on web.config element specifications. Also, performs compression if accepted by client.
        /// </summary>
        /// <param name="context">An HttpContext that encapsulates all the individual http-specific objects within ASP 2.0 to facilate referencing for
        /// a given request.</param>
        public void ProcessRequest(HttpContext context)
        {
            _context = context;
            _request = context.Request;
            _response = context.Response;

            var query = _request.QueryString;

            // Several "p" values in the query string arrive joined by commas, so "?p=a.js&p=b.js"
            // reads here as "a.js,b.js" and is split below.
            string path = query["p"];
            if (path == null)
            {
                throw new HttpException(404, "Not Found");
            }
            // Only a value starting with 'j' selects JavaScript; anything else, including a
            // missing "t", serves CSS.
            var type = GetContentType(query["t"]);
            bool useGZip = UHttp.IsGZipSupported(_request);

            // Headers are set before the cache lookup, so the gzip header covers both cached and
            // freshly built bytes.
            SetResponse(type, useGZip);

            // The gzip flag is part of the key so compressed and plain copies never mix, e.g.
            // "a.js,b.jsTrue" and "a.js,b.jsFalse".
            string cacheKey = path + useGZip;

            byte[] writable = _context.Cache[cacheKey] as byte[];

            if (writable == null)
            {
                // break up javascripts's to load
                string[] paths = path.Split(',');
                int length = paths.Length;
                // Entries for missing files stay null, and Read skips them.
                string[] existingPaths = new string[length];

                int totalLength = 0;
                bool isAnyMissing = false;

                // figure out which files exist under which extensions
                for (int i = 0; i < length; i++)
                {
                    int contentLength = 0;

                    string p = paths[i];

                    bool exists;

                    string realPath = GetPath(p, type, out exists, out contentLength);

                    if (exists)
                    {
                        existingPaths[i] = realPath;

                        // The running total sizes the single buffer Read fills; files of 100 and
                        // 50 bytes give 150.
                        totalLength += contentLength;
                    }
                    else
                    {
                        isAnyMissing = true;
                    }

                    if (useGZip)
                    {
                        writable = UHttp.GZipCompress(Read(existingPaths, totalLength));
                    }
                    else
                    {
                        writable = Read(existingPaths, totalLength);
                    }
                }

                // A result with any missing file is not cached, so a file added later is seen on
                // the next request. A complete result is dropped when any listed file changes, or
                // after seven days without use.
                if (!isAnyMissing)
                {
                    _context.Cache.Add(cacheKey, writable, new CacheDependency(existingPaths), Cache.NoAbsoluteExpiration, TimeSpan.FromDays(7), CacheItemPriority.High, null);
                }
            }

            _response.BinaryWrite(writable);
            // End stops the rest of the pipeline, so nothing is appended after the concatenated
            // bytes.
            _response.End();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// In an effort to optimize our web applicaiton's performance, this will make a determination of whether we are referencing CSS or JavaScript.
        /// </summary>
        /// <param name="type">the acual typing of the request - j = javascript; anything else = css</param>
        /// <returns>the content type of the response</returns>
        private HttpResponseContentType GetContentType(string type)
        {
            return !string.IsNullOrEmpty(type) && type[0] == 'j' ? HttpResponseContentType.JavaScript : HttpResponseContentType.Css;
        }

        /// <summary>
        /// As the very beginning of the Http CRLF to the client, we must determine some basic data: the content type of the response, the
        /// encoding, and potential compression.
        /// </summary>
        /// <param name="type">The response's content type.</param>
        /// <param name="useGZip">Is permission to use G-Zip available with the requesting client?</param>
        private void SetResponse(HttpResponseContentType type, bool useGZip)
        {
            _response.ContentType = type == HttpResponseContentType.JavaScript ? "application/x-javascript" : "text/css";
            _response.Charset = "utf-8";

            if (useGZip)
            {
                _response.AppendHeader("Content-Encoding", "gzip");
            }

            // Browsers and proxies may reuse this response for a year, so a changed file needs a
            // different URL to reach clients that already hold the old copy.
            _response.ExpiresAbsolute = DateTime.UtcNow.AddYears(1);
            _response.Cache.SetCacheability(HttpCacheability.Public);
        }

        /// <summary>
        /// Determines where each concatenated path failed or succeeded.
        /// </summary>
        /// <param name="path">The requested concatenated path.</param>
        /// <param name="type">The response's content type, whose file extension alone is served.</param>
        /// <param name="exists">Do any files we're trying to load exist?</param>
        /// <param name="contentLength">The total length of the combined set of files.</param>
        /// <returns>a full concatenated path to resolve to the local file storage</returns>
        private string GetPath(string path, HttpResponseContentType type, out bool exists, out int contentLength)
        {
            string orig = _context.Server.MapPath(path);
            string ext = type == HttpResponseContentType.JavaScript ? ".js" : ".css";
            string min = Path.ChangeExtension(orig, ".min" + ext);
            // A path whose extension differs from the requested type reports exists as false, so a
            // CSS request can serve only .css files.
            bool allowed = ext.Equals(Path.GetExtension(orig), StringComparison.OrdinalIgnoreCase);

            // A minified sibling is preferred: "site.css" is served from "site.min.css" when that
            // file exists.
            if (allowed && File.Exists(min))
            {
                FileInfo info = new FileInfo(min);
                contentLength = (int)info.Length;
                exists = true;
                return min;
            }
            else if (allowed && File.Exists(orig))
            {
                FileInfo info = new FileInfo(orig);
                contentLength = (int)info.Length;
                exists = true;
                return orig;
            }
            else
            {
                contentLength = 0;
                exists = false;
                return orig;
            }
        }

        /// <summary>
        /// Evaluates files that are actually serverable.
        /// </summary>
        /// <param name="paths">An array of path files to verify.</param>
        /// <param name="totalContentLength">The total length of all the file's contents.</param>
        /// <returns>Array of byte[] with scripts concatenated.</returns>
        private byte[] Read(string[] paths, int totalContentLength)
        {
            int offset = 0;

            byte[] writable = new byte[totalContentLength];

            for (int i = 0; i < paths.Length; i++)
            {
                int length = 0;
                string path = paths[i];

                // Null entries are files that did not exist and add no bytes.
                if (path != null)
                {
                    FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    length = (int)stream.Length;

                    try
                    {
                        stream.Read(writable, offset, length);
                    }
                    finally
                    {
                        stream.Close();
                    }

                    // Each file starts where the previous one ended; with 100 and 50 bytes, the
                    // second is written at offset 100.
                    offset = length + offset;
                }
            }

            return writable;
        }

        #endregion
    }
}
