/*
 * HTTP module that gzips responses for configured file extensions. On each request's
 * PostReleaseRequestState it reads the compression-module section and acts only when that section
 * exists, the client supports gzip, and the request path's extension is in the section's
 * comma-separated list. It then wraps the response filter in a GZipStream and marks the response
 * as gzip-encoded.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Web;
using Syvevia.Utils;
using Syvevia.Web.Configuration;

namespace Syvevia.Web.Modules{
    public sealed class CompressionModule : IHttpModule{
        #region Implementation of IHttpModule
        public void Dispose() {
            
        }

        public void Init(HttpApplication context) {
            context.PostReleaseRequestState += context_PostReleaseRequestState;
        }
        #endregion

        private void context_PostReleaseRequestState(object sender, EventArgs e) {
            var section = SyveviaWebSectionGroup.CompressionModule;
            // Without the section, responses pass through uncompressed.
            if (section == null) return;

            var app = sender as HttpApplication;
            var request = app.Request;
            
            bool useGzip = UHttp.IsGZipSupported(request);
            if (useGzip) {
                var response = app.Response;

                string exts = section.Extensions;
                string ext = Path.GetExtension(request.FilePath);
                bool include = IsExtIncluded(exts, ext);

                if (include) {
                    // Wrapping the current filter chains compression after any earlier filter.
                    response.Filter = new GZipStream(response.Filter,CompressionMode.Compress);
                    response.AppendHeader("Content-Encoding", "gzip");
                    // This makes caches store separate copies by Accept-Encoding, so a gzip body
                    // is not served to a client that did not ask for it.
                    response.Cache.VaryByHeaders["Accept-Encoding"] = true;
                }
            }
            
        }

        /// <summary>
        /// Entries are trimmed and compared case-insensitively. GetExtension keeps the leading dot,
        /// so a list ".js, .CSS" matches "/a/site.css" but a list "css" does not.
        /// </summary>
        private bool IsExtIncluded(string exts, string ext) {
// ReSharper disable LoopCanBeConvertedToQuery
            foreach(var entry in exts.Split(',')) {
// ReSharper restore LoopCanBeConvertedToQuery
                var item = entry.Trim();
                if(string.Equals(item, ext, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }
    }
}
