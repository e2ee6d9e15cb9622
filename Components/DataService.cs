/*
 * Dispatches a request to a public method on the current handler. The method is named by the
 * request path after the handler and must carry DataServiceMethodAttribute. A JSON or form body is
 * deserialized into the attribute's input type and passed to the method as its single argument.
 * The return value is serialized to JSON, encoded as UTF-8, gzipped when the client accepts it,
 * written out, and the response is ended. Method lookups and attributes are kept in the ASP.NET
 * cache, keyed by handler type name plus method name. Encoded result bytes are cached there too
 * when the attribute asks for it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.SessionState;
using Syvevia.Attributes;
using Syvevia.Enums;
using Syvevia.Interfaces;
using Syvevia.Serialization;
using Syvevia.Utils;

namespace Syvevia.Components
{
    public abstract class DataService
    {
        #region private fields

        /// <summary>
        /// The request, session, context and response fields are filled at the start of
        /// ProcessRequest and are only valid for the request being processed.
        /// </summary>
        private HttpRequest _request;
        private HttpSessionState _session;
        private HttpContext _context;
        private HttpResponse _response;
        private IJsonSerializer _jsonSerializer;
        private IFormSerializer _formSerializer;
        private IHttpHandler _handler;
        private ContentType _contentType;
        private string _fullMethodName;
        private string _methodName;
        private Type _handlerType;
        private string _handlerFullName;
        /// <summary>
        /// Taken from the request's ContentLength. Zero means the body is not deserialized and the
        /// method is invoked with no arguments.
        /// </summary>
        private int _inputLength;

        #endregion

        /// <summary>
        /// Gets a value indicating whether another request can use the
        /// <see cref="T:System.Web.IHttpHandler"/> instance.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Web.IHttpHandler"/> instance is reusable; otherwise, false.
        /// </returns>
        public virtual bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets incoming HTTP-request.
        /// </summary>
        protected HttpRequest Request
        {
            get { return _request; }
        }

        /// <summary>
        /// Gets HTTP session-state associated with the current request.
        /// </summary>
        protected HttpSessionState Session
        {
            get { return _session; }
        }

        /// <summary>
        /// Gets current context.
        /// </summary>
        protected HttpContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Gets outgoing HTTP-response.
        /// </summary>
        protected HttpResponse Response
        {
            get { return _response; }
        }

        /// <summary>
        /// Gets serializer for JSON transport protocol.
        /// </summary>
        protected IJsonSerializer JsonSerializer
        {
            get { return _jsonSerializer; }
            set { _jsonSerializer = value; }
        }

        /// <summary>
        /// Gets serializer for Form transport protocol.
        /// </summary>
        protected IFormSerializer FormSerializer
        {
            get { return _formSerializer; }
            set { _formSerializer = value; }
        }

        /// <summary>
        /// CacheDuration is in minutes. With CacheDuration 10, a non-sliding entry is dropped 10
        /// minutes after insertion however often it is read. A sliding entry is dropped after 10
        /// minutes with no reads.
        /// </summary>
        private void CacheResult(object result, DataServiceMethodAttribute attr, string resultCacheKey)
        {
            if (attr.CacheResult)
            {
                if (!attr.SlidingCache)
                {
                    _context.Cache.Insert(resultCacheKey, result, null, DateTime.UtcNow.AddMinutes(attr.CacheDuration),
                        System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.AboveNormal, null);
                }
                else
                {
                    _context.Cache.Insert(resultCacheKey, result, null, System.Web.Caching.Cache.NoAbsoluteExpiration,
                        TimeSpan.FromMinutes(attr.CacheDuration), System.Web.Caching.CacheItemPriority.AboveNormal, null);
                }
            }
        }

        /// <summary>
        /// Finds the target method by reflection and caches it for a day of sliding expiry. A
        /// method that does not exist or lacks the attribute turns into a 404 rather than a
        /// reflection error.
        /// </summary>
        private MethodInfo GetMethod()
        {
            var cacheKey = _fullMethodName + "method";
            var method = _context.Cache[cacheKey] as MethodInfo;
            if (method == null)
            {
                method = _handlerType.GetMethod(_methodName);
                if (method == null || !method.IsDefined(typeof(DataServiceMethodAttribute), false))
                {
                    throw new HttpException(404, "Not Found");
                }
                _context.Cache.Insert(cacheKey, method, null, System.Web.Caching.Cache.NoAbsoluteExpiration,
                    TimeSpan.FromDays(1), System.Web.Caching.CacheItemPriority.High, null);
            }
            return method;
        }

        /// <summary>
        /// The attribute instance comes from the cache and is shared by all requests to the same
        /// method. It falls back to a default attribute when the method has none.
        /// </summary>
        private DataServiceMethodAttribute GetDataServiceMethodAttribute(MethodInfo method)
        {
            var cacheKey = _fullMethodName + "attr";
            var attr = _context.Cache[cacheKey] as DataServiceMethodAttribute;
            if (attr == null)
            {
                var attrs = method.GetCustomAttributes(typeof(DataServiceMethodAttribute), false);
                if (attrs.Length > 0)
                {
                    attr = attrs[0] as DataServiceMethodAttribute;
                }
                else
                {
                    attr = new DataServiceMethodAttribute();
                }
                _context.Cache.Insert(cacheKey, attr, null, System.Web.Caching.Cache.NoAbsoluteExpiration,
                    TimeSpan.FromDays(1), System.Web.Caching.CacheItemPriority.High, null);
            }
            return attr;
        }

        /// <summary>
        /// Process incoming request.
        /// </summary>
        /// <param name="context">
        /// HTTP-context.
        /// </param>
        public void ProcessRequest(HttpContext context)
        {
            // The context and its parts must be captured first, because every later step reads
            // these fields.
            _context = context;
            _request = _context.Request;
            _response = _context.Response;
            _session = _context.Session;
            _handler = _context.CurrentHandler;
            _response.ContentType = "text/html";
            _response.Charset = "utf-8";
            _inputLength = _request.ContentLength;
            // Serializers set by a derived class are kept; the defaults fill in only what is still
            // null.
            if (_jsonSerializer == null) _jsonSerializer = new JSerializer();
            if (_formSerializer == null) _formSerializer = new FormSerializer();
            var useGZip = UHttp.IsGZipSupported(_request);
            _contentType = UHttp.GetContentType(_request);
            // Strips the leading slash, so a PathInfo of "/GetItems" gives "GetItems". An empty
            // PathInfo makes Substring throw.
            _methodName = _request.PathInfo.Substring(1);
            _handlerType = _handler.GetType();
            _handlerFullName = _handlerType.FullName;
            // Type name and method name are joined with no separator, for example "Shop.Handler" +
            // "GetItems" gives "Shop.HandlerGetItems". This is the base of every cache key below.
            _fullMethodName = _handlerFullName + _methodName;
            var method = GetMethod();
            var attr = GetDataServiceMethodAttribute(method);
            IParameter parameter = null;

            //Handling input
            if (_inputLength > 0)
            {
                // Content types other than Json and Form leave the parameter null even when a body
                // is present.
                switch (_contentType)
                {
                    case ContentType.Json:
                        parameter = _jsonSerializer.Deserialize(UHttp.GetInput(_request), attr.InputType) as IParameter;
                        break;
                    case ContentType.Form:
                        parameter = _formSerializer.Deserialize(attr.InputType, _request.Form, _context) as IParameter;
                        break;
                }
            }

            // The bool is appended as "True" or "False", so gzipped and plain bytes get separate
            // entries, such as "Shop.HandlerGetItemsresultTrue". A deserialized parameter supplies
            // its own key from the method name and form values.
            var resultCacheKey = (parameter != null
                ? parameter.GetCacheKey(_fullMethodName, _request.Form) : _fullMethodName + "result") + useGZip;
            object result = null;
            // The cache is consulted only for methods whose attribute enables result caching.
            if (attr.CacheResult)
            {
                result = _context.Cache[resultCacheKey];
            }
            if (result == null)
            {
                if (_inputLength == 0)
                {
                    result = method.Invoke(_handler, null);
                }
                else
                {
                    result = method.Invoke(_handler, new object[] { parameter });
                }

                // If serialization, compression or writing throws, the catch writes the result's
                // string form instead. The finally ends the response either way.
                try
                {
                    var value = _jsonSerializer.Serialize(result);
                    byte[] content;
                    if (useGZip)
                    {
                        content = UHttp.GZipCompress(Encoding.UTF8.GetBytes(value));
                        _response.AppendHeader("Content-Encoding", "gzip");
                        // The bytes are cached after compression, so a cache hit can be written
                        // straight out with only the header added.
                        CacheResult(content, attr, resultCacheKey);
                    }
                    else
                    {
                        content = Encoding.UTF8.GetBytes(value);
                        CacheResult(content, attr, resultCacheKey);
                    }
                    _response.BinaryWrite(content);
                }
                catch
                {
                    _response.Write(Convert.ToString(result));
                }
                finally
                {
                    _response.End();
                }
            }
            else
            {
                // On a hit the cached value is the byte array stored by CacheResult. Because the
                // key includes the gzip flag, the header matches the stored encoding.
                if (useGZip)
                {
                    _response.AppendHeader("Content-Encoding", "gzip");
                }
                _response.BinaryWrite(result as byte[]);
                _response.End();
            }
        }
    }
}
