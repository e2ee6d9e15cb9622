/*
 * Serves JavaScript files over HTTP: one file named by the p query value, or, when c is present,
 * several files joined in the order given. GetPath resolves each path, preferring a .min.js
 * sibling and accepting only .js files. The contents are read, optionally gzip-compressed and kept
 * in the ASP.NET cache with a file dependency, so edits evict them. SetResponse writes the shared
 * headers before the bytes, and each branch that writes a body then ends the response.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.IO;
using Syvevia.Settings;
using System.IO.Compression;
using Syvevia.Utils;

namespace Syvevia.Handlers
{
    public class ScriptHandler : IHttpHandler
    {
        public bool IsReusable => false;

        public void ProcessRequest(HttpContext context)
        {
            var request = context.Request;
            var response = context.Response;
            // The p value is required in both modes. Repeated p keys arrive joined by commas,
            // which the combined branch splits.
            string path = request.QueryString["p"];
            if (path == null)
            {
                throw new HttpException(404, "Not Found");
            }
            string outputPath = string.Empty;
            int contentLength = 0;
            bool useGZip = IsGZipSupported(request);
            bool exists;
            byte[] buffer;

            string cacheKey = string.Empty;
            var scriptSetting = ScriptSetting.Setting;

            // Without c, p names a single file; ScriptManager emits c=t only for the combined tag.
            if (request.QueryString["c"] == null)
            {
                path = request.QueryString["p"];

                outputPath = GetPath(path, out exists, out contentLength);

                // The key pairs the path with the gzip choice, e.g. ~/a.js and true give
                // "~/a.jsTrue", so compressed and raw copies are cached apart.
                cacheKey = path + useGZip;

                // When the file is missing or is not a .js file, this branch is skipped and
                // nothing is written.
                if (exists)
                {
                    buffer = context.Cache[cacheKey] as byte[];

                    if (buffer != null) //如果有缓存
                    {
                        // 0x1f 0x8b is the gzip magic number. A small file cached raw under a gzip
                        // key must be sent without the Content-Encoding header.
                        if (buffer.Length < 2 || buffer[0] != 0x1f || buffer[1] != 0x8b) //如果缓存内容未经gzip压缩
                        {
                            useGZip = false;
                        }

                        SetResponse(useGZip);

                        response.BinaryWrite(buffer);
                        response.End();

                        return;
                    }

                    buffer = ReadJavaScript(outputPath);

                    // For example, a 5,000-byte file stays raw even when the client accepts gzip,
                    // and the else branch clears useGZip so no gzip header goes out.
                    if (useGZip && buffer.Length > 8092) //如果length小于gzip最小压缩长度，则不应启用gzip
                    {
                        buffer = GZipMemory(buffer);
                    }
                    else
                    {
                        useGZip = false;
                    }

                    // The entry expires ten days after it is added, and is removed earlier if the
                    // file changes, through the CacheDependency on outputPath.
                    context.Cache.Add(cacheKey,
                        buffer,
                        new CacheDependency(outputPath),
                        DateTime.UtcNow.AddDays(10),
                        Cache.NoSlidingExpiration,
                        CacheItemPriority.High,
                        null);

                    SetResponse(useGZip);
                    response.BinaryWrite(buffer);
                    response.End();
                }
            }
            else
            {
                // The prefix keeps combined entries apart from single-file keys; path here is the
                // whole comma-joined list.
                cacheKey = "ScriptHandler_combinedJavaScripts" + path + useGZip;
                buffer = context.Cache[cacheKey] as byte[];

                // No magic-byte check is done here, because combined buffers are compressed
                // whenever useGZip is true.
                if (buffer != null)
                {
                    SetResponse(useGZip);

                    response.BinaryWrite(buffer);
                    response.End();

                    return;
                }

                string[] multiPath = path.Split(',');
                int count = multiPath.Length;
                string[] outputPaths = new string[count];
                var totalLength = 0;

                // A path that fails GetPath leaves a null slot, which ReadJavaScripts skips and
                // which keeps the result out of the cache.
                for (int i = 0; i < count; i++)
                {
                    path = multiPath[i];
                    outputPath = GetPath(path, out exists, out contentLength);

                    if (exists)
                    {
                        outputPaths[i] = outputPath;
                        // Lengths measured here size the shared buffer, e.g. files of 300 and 700
                        // bytes give a 1,000-byte buffer.
                        totalLength += contentLength;
                    }
                }

                buffer = ReadJavaScripts(outputPaths, totalLength);

                SetResponse(useGZip);

                if (useGZip)
                {
                    buffer = GZipMemory(buffer);
                }

                // Only a list where every file was found is cached, with a dependency on all of
                // them, so a later edit to any one evicts the combined copy.
                if (!outputPaths.Contains(null))
                {
                    context.Cache.Add(cacheKey,
                        buffer,
                        new CacheDependency(outputPaths),
                        DateTime.UtcNow.AddDays(10),
                        Cache.NoSlidingExpiration,
                        CacheItemPriority.High,
                        null);
                }

                response.BinaryWrite(buffer);
                response.End();
            }
        }

        /// <summary>
        /// Maps an app-relative path to a physical file, e.g. ~/js/a.js to ...\js\a.min.js when
        /// that file exists, else ...\js\a.js. A path outside the application folder resolves to
        /// null and is reported as missing, as is any path whose extension is not .js. The length
        /// returned is the file size in bytes.
        /// </summary>
        private string GetPath(string path, out bool exists, out int length)
        {
            path = UPath.ResolveFullFilePath(path);

            var minPath = Path.ChangeExtension(path, ".min.js");
            var isAllowed = ".js".Equals(Path.GetExtension(path), StringComparison.OrdinalIgnoreCase);

            if (isAllowed && File.Exists(minPath))
            {
                var fileInfo = new FileInfo(minPath);
                length = (int)fileInfo.Length;
                exists = true;

                return minPath;
            }

            if (isAllowed && File.Exists(path))
            {
                var fileInfo = new FileInfo(path);
                length = (int)fileInfo.Length;
                exists = true;

                return path;
            }

            length = 0;
            exists = false;
            return path;
        }

        /// <summary>
        /// 读取多个js
        /// </summary>
        /// <param name="paths">files of javascripts</param>
        /// <param name="totalLength">length of javascripts</param>
        /// <returns></returns>
        private byte[] ReadJavaScripts(string[] paths, int totalLength)
        {
            var count = paths.Length;
            var path = string.Empty;
            var length = 0;
            var offset = 0;
            // The buffer is sized from the lengths GetPath measured. Each file is copied at the
            // running offset, so the files are concatenated with no separator.
            var buffer = new Byte[totalLength];

            for (int i = 0; i < count; i++)
            {
                path = paths[i];
                if (path == null)
                {
                    continue;
                }
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    length = (int)fs.Length;
                    fs.Read(buffer, offset, length);
                }
                // The offset advances by the stream length just read, e.g. after files of 300 and
                // 700 bytes it is 1,000.
                offset = length + offset;
            }

            return buffer;
        }

        /// <summary>
        /// 读取js
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private byte[] ReadJavaScript(string path)
        {
            // Reads the whole file into an array of its length; the finally block closes the
            // stream even when Read throws.
            var fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            var buffer = new Byte[fs.Length];

            try
            {
                fs.Read(buffer, 0, buffer.Length);
            }
            finally
            {
                fs.Close();
            }

            return buffer;
        }

        /// <summary>
        /// Sets the headers every reply shares: JavaScript content type, UTF-8 charset, public
        /// caching with an absolute expiry one year ahead, and the gzip header only when the body
        /// is compressed.
        /// </summary>
        private void SetResponse(bool useGZip)
        {
            var response = HttpContext.Current.Response;
            response.ContentType = "application/x-javascript";
            response.Charset = "utf-8";

            if (useGZip)
            {
                response.AppendHeader("Content-Encoding", "gzip");
            }

            response.ExpiresAbsolute = DateTime.UtcNow.AddYears(1);
            response.Cache.SetCacheability(HttpCacheability.Public);
        }

        private static byte[] GZipMemory(byte[] buffer)
        {
            var memoryStream = new MemoryStream();

            // Disposing the GZipStream writes the gzip trailer; ToArray is taken afterwards and
            // still works on the closed MemoryStream.
            using (var compressingStream = new GZipStream(memoryStream, CompressionMode.Compress))
            {
                compressingStream.Write(buffer, 0, buffer.Length);
            }

            var retVal = memoryStream.ToArray();
            memoryStream.Close();

            return retVal;
        }

        /// <summary>
        /// 客户端是否支持有效的GZip算法
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static bool IsGZipSupported(HttpRequest request)
        {
            // Don't do anything if browser does not support gzip
            try
            {
                var headers = request.Headers;
                for (var h = 0; h < headers.Count; h++)
                {
                    var name = headers.GetKey(h);
                    // The header name is compared character by character against the exact
                    // spelling Accept-Encoding, so other casings do not match.
                    if ((name.Length == 15) &&
                        (name[0] == 'A') &&
                        (name[1] == 'c') &&
                        (name[2] == 'c') &&
                        (name[3] == 'e') &&
                        (name[4] == 'p') &&
                        (name[5] == 't') &&
                        (name[6] == '-') &&
                        (name[7] == 'E') &&
                        (name[8] == 'n') &&
                        (name[9] == 'c') &&
                        (name[10] == 'o') &&
                        (name[11] == 'd') &&
                        (name[12] == 'i') &&
                        (name[13] == 'n') &&
                        (name[14] == 'g'))
                    {
                        var value = headers.Get(h);
                        // A value shorter than four characters cannot contain gzip. A value that
                        // starts with gzip returns at once; otherwise a case-insensitive search
                        // finds it anywhere, e.g. "deflate, gzip".
                        if (value.Length >= 4)
                        {
                            if (value[0] == 'g' &&
                                value[1] == 'z' &&
                                value[2] == 'i' &&
                                value[3] == 'p')
                            {
                                return true;
                            }
                            if (value.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            catch
            {
                // Any exception while reading the headers counts as no gzip support.
                return false;
            }
        }

        /// <summary>
        /// 按指定压缩程度压缩字符串。
        /// </summary>
        /// <param name="input">需要压缩的字符串</param>
        /// <returns>已压缩的字符串。</returns>
        private static byte[] GZipMemory(string input)
        {
            // Encodes the text as UTF-8 and compresses it with the byte overload.
            return GZipMemory(Encoding.UTF8.GetBytes(input));
        }
    }
}
