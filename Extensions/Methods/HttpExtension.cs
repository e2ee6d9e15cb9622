/*
 * Extension methods on HttpRequest that classify an incoming request: which compression the client
 * accepts, how its parameters arrive, and the raw body as text. None of them keeps state; each
 * reads the request directly.
 */
using System;
using System.IO;
using System.Web;
using Syvevia.Compression;
using Syvevia.Web;

namespace Syvevia.Extensions.Methods {
    public static class HttpExtension {
        public static CompressionEncoding GetAcceptEncoding(this HttpRequest request) {
            var acceptEncoding = request.Headers.GetValue("Accept-Encoding");
            var encoding = CompressionEncoding.None;
            // Any header containing "gzip" anywhere, in any case, selects GZip, so "deflate, gzip"
            // matches; a header with only other encodings yields None.
            if(acceptEncoding.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0) {
                encoding = CompressionEncoding.GZip;
            }
            return encoding;
        }

        public static HttpRequestContentType GetContentType(this HttpRequest request) {
            // Only the first letter of the method is checked, so GET goes here while POST, PUT and
            // PATCH all take the 'P' branch below.
            if(request.HttpMethod[0] == 'G' || request.HttpMethod[0] == 'g') {
                if(request.QueryString.Count > 0) {
                    return HttpRequestContentType.QueryString;
                } else {
                    return HttpRequestContentType.None;
                }
            } else if(request.HttpMethod[0] == 'P' || request.HttpMethod[0] == 'p') {
                if(request.InputStream.Length > 0) {
                    // A non-empty body that parsed into form fields counts as Form; any other
                    // non-empty body is assumed to be Json.
                    if(request.Form.Count > 0) {
                        return HttpRequestContentType.Form;
                    } else {
                        return HttpRequestContentType.Json;
                    }
                } else {
                    return HttpRequestContentType.None;
                }
            } else {
                return HttpRequestContentType.Unknown;
            }
        }

        public static string GetInput(this HttpRequest request) {
            string content = string.Empty;
            // ReadToEnd reads from the stream's current position, and closing the reader also
            // closes the request's InputStream.
            var reader = new StreamReader(request.InputStream);
            try {
                content = reader.ReadToEnd();
            } finally {
                reader.Close();
            }
            return content;
        }
    }
}
