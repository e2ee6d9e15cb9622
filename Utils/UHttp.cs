/*
 * HTTP helpers: gzip compression of a byte array, plus reading request details. These are whether
 * the client accepts gzip, the HTTP method, the body kind from Content-Type, and the raw body
 * text. The header scans walk every header and compare the key character by character,
 * case-sensitively. If anything throws, they return false or Unknown.
 */
using System.Web;
using System.IO;
using System.IO.Compression;
using Syvevia.Enums;

namespace Syvevia.Utils
{
    public static class UHttp
    {
        public static byte[] GZipCompress(byte[] content)
        {
            MemoryStream ms = new MemoryStream();

            GZipStream stream = new GZipStream(ms, CompressionMode.Compress);

            stream.Write(content, 0, content.Length);

            // Close must come before ToArray: it writes the remaining compressed data and the gzip
            // trailer into ms. ToArray still works on a closed MemoryStream.
            stream.Close();

            byte[] compressed = ms.ToArray();
            ms.Close();

            return compressed;
        }

        public static bool IsGZipSupported(HttpRequest request)
        {
            try
            {
                var headers = request.Headers;

                for (int i = 0; i < headers.Count; i++)
                {
                    var key = headers.GetKey(i);

                    // Only the exact key Accept-Encoding matches; accept-encoding does not.
                    if (key.Length == 15 &&
                        key[0] == 'A' &&
                        key[1] == 'c' &&
                        key[2] == 'c' &&
                        key[3] == 'e' &&
                        key[4] == 'p' &&
                        key[5] == 't' &&
                        key[6] == '-' &&
                        key[7] == 'E' &&
                        key[8] == 'n' &&
                        key[9] == 'c' &&
                        key[10] == 'o' &&
                        key[11] == 'd' &&
                        key[12] == 'i' &&
                        key[13] == 'n' &&
                        key[14] == 'g')
                    {
                        var value = headers.Get(i);

                        // A value shorter than four characters cannot hold gzip. A value starting
                        // with gzip returns at once; otherwise gzip anywhere, in any case, counts,
                        // e.g. "deflate, GZIP".
                        if (value.Length >= 4)
                        {
                            if (value[0] == 'g' &&
                                value[1] == 'z' &&
                                value[2] == 'i' &&
                                value[3] == 'p')
                                return true;

                            if (value.IndexOf("gzip", System.StringComparison.OrdinalIgnoreCase) > -1)
                                return true;
                        }
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static HttpMethodType GetHttpMethodType(HttpRequest request)
        {
            // The comparison is exact, so HEAD, PUT or a lowercase get give Unknown.
            switch (request.HttpMethod)
            {
                case "GET":
                    return HttpMethodType.GET;
                case "POST":
                    return HttpMethodType.POST;
                default:
                    return HttpMethodType.Unknown;
            }
        }

        public static ContentType GetContentType(HttpRequest request)
        {
            try
            {
                var headers = request.Headers;
                
                for (int i = 0; i < headers.Count; i++)
                {
                    var key = headers.GetKey(i);

                    if (key.Length == 12 &&
                        key[0] == 'C' &&
                        key[1] == 'o' &&
                        key[2] == 'n' &&
                        key[3] == 't' &&
                        key[4] == 'e' &&
                        key[5] == 'n' &&
                        key[6] == 't' &&
                        key[7] == '-' &&
                        key[8] == 'T' &&
                        key[9] == 'y' &&
                        key[10] == 'p' &&
                        key[11] == 'e')
                    {
                        var value = headers.Get(i);
                        
                        // Order matters: application/x-www-form-urlencoded gives Form,
                        // application/json gives Json, and text/javascript gives JavaScript. A
                        // value like multipart/form-data matches none, and Unknown is returned.
                        if (value.IndexOf("urlencoded", System.StringComparison.OrdinalIgnoreCase) > -1)
                            return ContentType.Form;

                        if (value.IndexOf("json", System.StringComparison.OrdinalIgnoreCase) > -1)
                            return ContentType.Json;

                        if (value.IndexOf("javascript", System.StringComparison.OrdinalIgnoreCase) > -1)
                            return ContentType.JavaScript;
                    }
                }
            }
            catch 
            {
                return ContentType.Unknown;
            }

            return ContentType.Unknown;
        }

        public static string GetInput(HttpRequest request)
        {
            string input = string.Empty;
            // Reads the whole body with StreamReader's default UTF-8 handling. Closing the reader
            // also closes request.InputStream, so the body cannot be read again afterwards.
            TextReader tr = new StreamReader(request.InputStream);

            try
            {
                input = tr.ReadToEnd();
            }
            finally
            {
                tr.Close();
            }

            return input;
        }
    }
}
