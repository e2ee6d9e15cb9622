/*
 * Serves JavaScript or CSS files over HTTP, either one file or several joined into one response,
 * gzip-compressed when the client accepts it. ProcessRequest reads p (a path or comma-separated
 * paths), t (js or css) and c (any value means combine) from the query string. It checks the
 * ASP.NET cache, and on a miss resolves each path with GetPath, reads the bytes and compresses
 * them. Only combined responses are cached, and only when every listed file exists.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using Syvevia.Enums;
using Syvevia.Utils;

namespace Syvevia.Handlers
{
    public sealed class ClientResourceHandler : IHttpHandler
    {
        HttpRequest _request;
        HttpResponse _response;

        /// <summary>
        /// False because each call stores the request and response in instance fields.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            _request = context.Request;
            _response = context.Response;

            var queryString = _request.QueryString;
           
            string path = queryString["p"];
            if (path == null)
            {
                // A missing p yields 404 before any header is set.
                throw new HttpException(404, "Not Found");
            }
            string cacheKey = null;
            int length = 0;
            ContentType contentType = GetContentType(queryString["t"]);
            string resolvedPath;
            byte[] content = null;
            bool exists;
            bool isGZip = UHttp.IsGZipSupported(_request);

            // The key joins the raw p value with the gzip flag, e.g. "a.js,b.jsTrue", so
            // compressed and plain bodies are cached separately.
            cacheKey = path + isGZip;
            content = context.Cache[cacheKey] as byte[];
            
            // Headers are set for cached and fresh content alike; a t other than js is served as
            // text/css.
            SetResponse(contentType, isGZip);

            if (content == null)
            {
                if (queryString["c"] != null)
                {
                    string[] paths = path.Split(',');
                    int numberOfPaths = paths.Length;
                    string[] resolvedPaths = new string[numberOfPaths];
                    int totalLength = 0;
                    bool isAnyMissing = false;

                    for (int i = 0; i < numberOfPaths; i++)
                    {
                        path = paths[i];
                        resolvedPath = GetPath(path, contentType, out exists, out length);
                        
                        // A missing file leaves a null slot in resolvedPaths and adds nothing to
                        // totalLength; ReadJavaScripts skips null slots.
                        if (exists)
                        {
                            resolvedPaths[i] = resolvedPath;
                            totalLength += length;
                        }
                        else
                            isAnyMissing = true;
                    }

                    // Files are joined in p order into one buffer sized by the summed lengths,
                    // e.g. 1200 + 800 bytes gives a 2000-byte array.
                    byte[] data = ReadJavaScripts(resolvedPaths, totalLength);
                    content = isGZip ? UHttp.GZipCompress(data) : data;

                    // Kept for ten days, or until any listed file changes through the
                    // CacheDependency. A response with a missing file is still served but not
                    // cached, so it is rebuilt on every request.
                    if (!isAnyMissing)
                        context.Cache.Add(cacheKey,
                            content,
                            new System.Web.Caching.CacheDependency(resolvedPaths),
                            DateTime.UtcNow.AddDays(10),
                            Cache.NoSlidingExpiration,
                            CacheItemPriority.High,
                            null);
                }
                else
                {
                    // A single-file response is never cached, and a missing file yields 404.
                    resolvedPath = GetPath(path, contentType, out exists, out length);

                    if (exists)
                    {
                        byte[] data = ReadJavaScript(resolvedPath);
                        content = isGZip ? UHttp.GZipCompress(data) : data;
                    }
                    else
                        throw new HttpException(404, "Not Found");
                }
            }

            _response.BinaryWrite(content);
            // Stops further processing of the request once the bytes are written.
            _response.End();
        }

        // helper methods
        private ContentType GetContentType(string type)
        {
            ContentType content = ContentType.Unknown;

            switch(type)
            {
                case "js":
                    content = ContentType.JavaScript;
                    break;
                case "css":
                    content = ContentType.Css;
                    break;
            }

            return content;
        }

        private void SetResponse(ContentType type, bool useGZip)
        {
            _response.ContentType = type == ContentType.JavaScript ?
                            "application/x-javascript" : "text/css";
            _response.Charset = "utf-8";

            if (useGZip)
            {
                _response.AppendHeader("Content-Encoding", "gzip");
            }
        }

        /// <summary>
        /// Resolves p to a full file path, then prefers a minified sibling: for t=js, a.js becomes
        /// a.min.js if that file exists, else a.js. The file's extension must match the requested
        /// type regardless of case, otherwise exists is false, e.g. a .txt path under t=js. length
        /// is the file size cast to int.
        /// </summary>
        private string GetPath(string path, ContentType type, out bool exists, out int length)
        {
            path = UPath.ResolveFullFilePath(path);

            var extension = type == ContentType.JavaScript ? ".js" : ".css";
            var miniPath = Path.ChangeExtension(path, ".min" + extension);
            var isAllowed = extension.Equals(Path.GetExtension(path), StringComparison.OrdinalIgnoreCase);

            if (isAllowed && File.Exists(miniPath))
            {
                var fileInfo = new FileInfo(miniPath);
                length = (int)fileInfo.Length;
                exists = true;

                return miniPath;
            }
            else
            {
                if (isAllowed && File.Exists(path))
                {
                    var fileInfo = new FileInfo(path);
                    length = (int)fileInfo.Length;
                    exists = true;

                    return path;
                }
                else
                {
                    length = 0;
                    exists = false;

                    return path;
                }
            }
        }

        /// <summary>
        /// Copies each non-null file into data at a running offset that advances by each file's
        /// length as it is read.
        /// </summary>
        private byte[] ReadJavaScripts(string[] paths, int totalLength)
        {
            int length = paths.Length;
            string path = string.Empty;
            int fileLength = 0;
            int currentLength = 0;
            byte[] data = new byte[totalLength];

            for (int i = 0; i < length; i++)
            {
                path = paths[i];

                if (path != null)
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        fileLength = (int)fs.Length;
                        fs.Read(data, currentLength, fileLength);
                    }

                    currentLength = fileLength + currentLength;
                }
            }

            return data;
        }

        /// <summary>
        /// Reads a whole file into an array sized from the stream length; used for CSS as well as
        /// JavaScript.
        /// </summary>
        private byte[] ReadJavaScript(string path)
        {
            byte[] data;

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                data = new byte[fs.Length];
                fs.Read(data, 0, data.Length);
            }

            return data;
        }
    }
}
