using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using Syvevia.Compression;
using Syvevia.Extensions.Methods;
using Syvevia.Serialization;
using Syvevia.Serialization.Json;
using Syvevia.Utils;
using Syvevia.Web.Caching;
using System.IO;

namespace Syvevia.Web
{
    /// <summary>
    /// An HTTP handler for remote procedure calls, implementing <see cref="IHttpHandler"/> interface.
    /// A DataService object alters the request <see cref="HttpContext"/> and proccesses the request by
    /// invoking your procedure handler. Afterwards, the result of the handler is parsed into your specified content type (mime)
    /// and is sent to the client.
    /// </summary>
    public class DataService : IHttpHandler
    {
        #region Instance fields

        private HttpRequest _request;
        private HttpSessionState _session;
        private HttpContext _context;
        private HttpResponse _response;
        private Cache _cache;

        private HttpRequestContentType _contentType;
        private CompressionEncoding _compressionEncoding;

        private IJsonSerializer _jsonSerializer;
        private IJsonParameterSerializer _jsonParameterSerializer;
        private IParameterMappingResolver _paramMappingResolver;
        private IJsonParameterMappingResolver _jsonParameterMappingResolver;
        private ICacheProvider _cacheProvider;
        private ICompressionProvider _compressionProvider;

        private IHttpHandler _handler;
        private string _fullMethodName;
        private string _methodName;
        private string _fullHandlerName;
        private Type _handlerType;

        #endregion

        /// <summary>
        /// Constructs a new data service with default plugins.
        /// </summary>
        public DataService()
        {
            // One JSerializer fills both serializer roles and one ParameterMappingResolver fills
            // both mapping roles.
            var serializer = new JSerializer();
            var mapping = new ParameterMappingResolver();

            _cacheProvider = new CacheProvider();
            _compressionProvider = new CompressionProvider();

            _jsonSerializer = serializer;
            _jsonParameterSerializer = serializer;

            _paramMappingResolver = mapping;
            _jsonParameterMappingResolver = mapping;
        }

        /// <summary>
        /// Constructs a new data service instance with custom-made plugins.
        /// </summary>
        /// <param name="paramMappingResolver">The resolver for parameter mapping when query string or out from form.</param>
        /// <param name="jsonParamMappingResolver">The resolver for parameter mapping when json.</param>
        /// <param name="jsonParamSerializer">The serializer for JSON parameters.</param>
        /// <param name="jsonSerializer">The serializer for return type of method.</param>
        /// <param name="cacheProvider">The provider that governs the caching service.</param>
        /// <param name="compressionProvider">The provider that governs the compression service.</param>
        /// <remarks>To make non-default plugins work with <see cref="CompressDataServiceAttribute"/>, <see cref="ScriptDataServiceAttribute"/> and <see cref="CssDataServiceAttribute"/>,
        /// assign your instance of <see cref="DataService"/> to <see cref="Syvevia.Web.DataServiceHandlerFactory.DataService">DataServiceHandlerFactory.DataService</see>.</remarks>
        public DataService(IParameterMappingResolver paramMappingResolver, IJsonParameterMappingResolver jsonParamMappingResolver, IJsonParameterSerializer jsonParamSerializer, IJsonSerializer jsonSerializer, ICacheProvider cacheProvider, ICompressionProvider compressionProvider)
        {
            // Arguments are stored as given. A null plugin only fails once a request reaches the
            // code that uses it. Subclasses can also replace plugins by overriding the virtual
            // properties.
            _jsonParameterMappingResolver = jsonParamMappingResolver;
            _jsonParameterSerializer = jsonParamSerializer;
            _jsonSerializer = jsonSerializer;
            _paramMappingResolver = paramMappingResolver;

            _compressionProvider = compressionProvider;
            _cacheProvider = cacheProvider;
        }

        /// <summary>
        /// Gets a value indicating whether another request can use this instance.
        /// </summary>
        public virtual bool IsReusable
        {
            // This must stay false. ProcessRequest keeps the request, response, handler and method
            // name in instance fields, so one shared instance would mix concurrent requests.
            get { return false; }
        }

        /// <summary>
        /// Gets the HttpRequest object.
        /// </summary>
        protected HttpRequest Request
        {
            get { return _request; }
        }

        protected HttpSessionState Session
        {
            get { return _session; }
        }

        /// <summary>
        /// Gets the HttpContext object.
        /// </summary>
        protected HttpContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Gets the HttpResponse object.
        /// </summary>
        protected HttpResponse Response
        {
            get { return _response; }
        }

        /// <summary>
        /// Gets the cache object of the current request.
        /// </summary>
        protected Cache Cache
        {
            get { return _cache; }
        }

        /// <summary>
        /// Type of HTTP request.
        /// </summary>
        protected HttpRequestContentType ContentType
        {
            get { return _contentType; }
        }

        /// <summary>
        /// Types of content encoding that the client identified.
        /// </summary>
        protected CompressionEncoding CompressionEncoding
        {
            get { return _compressionEncoding; }
        }

        /// <summary>
        /// Gets the serializer that converts return value of procedure handler to string representation.
        /// </summary>
        protected virtual IJsonSerializer JsonSerializer
        {
            get { return _jsonSerializer; }
        }

        /// <summary>
        /// Gets the serializer that converts client-posted JSON parameters to enumerable key, value pairs.
        /// </summary>
        protected virtual IJsonParameterSerializer JsonParameterSerializer
        {
            get { return _jsonParameterSerializer; }
        }

        /// <summary>
        /// Gets the resolver that maps enumerable key, value pair parameters to actual method parameters for query string or form type requests.
        /// </summary>
        protected virtual IParameterMappingResolver ParameterMappingResolver
        {
            get { return _paramMappingResolver; }
        }

        /// <summary>
        /// Gets the resolver that maps enumerable key, value pair parameters to actual method parameters for JSON requests.
        /// </summary>
        protected virtual IJsonParameterMappingResolver JsonParameterMappingResolver
        {
            get { return _jsonParameterMappingResolver; }
        }

        /// <summary>
        /// Gets the provider that handles caching of responses from procedure handlers.
        /// </summary>
        protected virtual ICacheProvider CacheProvider
        {
            get { return _cacheProvider; }
        }

        /// <summary>
        /// Gets the provider that handles compressing of responses from procedure handlers.
        /// </summary>
        protected virtual ICompressionProvider CompressionProvider
        {
            get { return _compressionProvider; }
        }

        /// <summary>
        /// Gets the name of procedure being called.
        /// </summary>
        protected string MethodName
        {
            get { return _methodName; }
        }

        protected string FullTypeName
        {
            get { return _fullHandlerName; }
        }

        #region Private Methods

        private void CacheInternal(string key, object value)
        {
            // The entry uses a one-day sliding expiration and no absolute expiration, so
            // reflection data stays while it is used at least daily. HttpRuntime.Cache is shared
            // by the whole application.
            _cache.Insert(key, value, null, Cache.NoAbsoluteExpiration, TimeSpan.FromDays(1), CacheItemPriority.High, null);
        }

        private MethodInfo GetMethodInfo()
        {
            // The key is handler type + method name + a suffix. For example, handler "A.B" and
            // method "Get" give "A.BGetmethod". The "param" and "attr" suffixes keep the three
            // lookups apart.
            string mkey = _fullMethodName + "method";
            var method = _cache.Get(mkey) as MethodInfo;

            if (method == null)
            {
                // Type.GetMethod(string) finds public methods only and throws
                // AmbiguousMatchException when the name is overloaded.
                method = _handlerType.GetMethod(_methodName);
                // Only methods marked with DataServiceMethodAttribute can be called through the
                // URL. An unmarked method gets the same 404 as a missing one.
                if (method == null || !method.IsDefined(typeof(DataServiceMethodAttribute), false))
                {
                    throw new HttpException(404, "Not Found");
                }
                // Failed lookups are not cached, so each miss repeats the reflection before
                // throwing.
                CacheInternal(mkey, method);
            }

            return method;
        }

        private ParameterInfo[] GetParameterInfo(MethodInfo method)
        {
            string pkey = _fullMethodName + "param";
            var paramInfo = _cache.Get(pkey) as ParameterInfo[];

            if (paramInfo == null)
            {
                // The cached array is shared by every later request for this method, so it must
                // not be modified.
                paramInfo = method.GetParameters();
                CacheInternal(pkey, paramInfo);
            }

            return paramInfo;
        }

        private DataServiceMethodAttribute GetDataServiceMethodAttribute(MethodInfo method)
        {
            string akey = _fullMethodName + "attr";
            var attr = _cache.Get(akey) as DataServiceMethodAttribute;

            if (attr == null)
            {
                // Passing inherit false here matches the IsDefined check in GetMethodInfo. When
                // several attributes are found, the first one is used.
                var attrs = method.GetCustomAttributes(typeof(DataServiceMethodAttribute), false);
                if (attrs.Length > 0)
                {
                    attr = attrs[0] as DataServiceMethodAttribute;
                }
                else
                {
                    attr = new DataServiceMethodAttribute();
                }

                CacheInternal(akey, attr);
            }

            return attr;
        }

        private byte[] Compress(byte[] data)
        {
            return CompressionProvider.GZipCompress(data);
        }

        private void InsertCache(string key, byte[] value, ICacheSetting setting)
        {
            CacheProvider.InsertCache(key, value, _context, setting);
        }

        private byte[] GetCache(string key, ICacheSetting setting)
        {
            // The attribute instance is cached and shared, so the filled-in default stays for
            // later requests. Only an empty string is replaced; null passes through.
            if (setting.CacheDirectory == string.Empty)
            {
                setting.CacheDirectory = CacheProvider.DefaultCacheDirectory;
            }

            return CacheProvider.GetCache(key, _context, setting);
        }

        /// <summary>
        /// Maps a query string to the actual method parameters.
        /// </summary>
        /// <param name="paramInfo">An array of <see cref="ParameterInfo"/> that describes the parameter being mapped.</param>
        private object[] MapParameters(ParameterInfo[] paramInfo)
        {
            object[] param;

            switch (_contentType)
            {
                case HttpRequestContentType.QueryString:
                    param = MapParameters(_request.QueryString, paramInfo);
                    break;
                case HttpRequestContentType.Form:
                    param = MapParameters(_request.Form, paramInfo);
                    break;
                case HttpRequestContentType.Json:
                    param = MapParameters(_request.GetInput(), paramInfo);
                    break;
                // An unrecognised content type maps to null arguments. MethodInfo.Invoke accepts
                // null only for a method with no parameters.
                default:
                    param = null;
                    break;
            }

            return param;
        }

        /// <summary>
        /// Maps a JSON parameter to the actual method parameters.
        /// </summary>
        /// <param name="json">The string JSON representation of the client parameters.</param>
        /// <param name="paramInfo">An array of <see cref="ParameterInfo"/> that describes the parameters being mapped.</param>
        /// <returns></returns>
        private object[] MapParameters(string json, ParameterInfo[] paramInfo)
        {
            return JsonParameterMappingResolver.Map(JsonParameterSerializer.Deserialize(json, paramInfo.Length), paramInfo, JsonSerializer);
        }

        /// <summary>
        /// Maps a key, value pair list to the actual method parameters of a remote procedure call. This is used for JSON requests.
        /// </summary>
        /// <param name="paramList">A list of enumerable key, value pairs.</param>
        /// <param name="paramInfo">An array of <see cref="ParameterInfo"/> that describes the parameter being mapped.</param>
        /// <returns>An array of actual method parameters.</returns>
        private object[] MapParameters(Dictionary<string, string> paramList, ParameterInfo[] paramInfo)
        {
            return JsonParameterMappingResolver.Map(paramList, paramInfo, JsonSerializer);
        }

        /// <summary>
        /// Maps a name value collection to the actual method parameters of a remote produre call. This is usually used for GET and POST requests.
        /// </summary>
        /// <param name="paramList">A NameValueCollection for mapping to actual method params.</param>
        /// <param name="paramInfo">An array of <see cref="ParameterInfo"/> that describes the parameter being mapped.</param>
        /// <returns></returns>
        private object[] MapParameters(NameValueCollection paramList, ParameterInfo[] paramInfo)
        {
            return ParameterMappingResolver.Map(paramList, paramInfo);
        }

        /// <summary>
        /// Maps a query string to the actual method parameters.
        /// </summary>
        /// <param name="paramInfo">An array of <see cref="ParameterInfo"/> that describes the parameter being mapped.</param>
        /// <param name="cacheKey">The created cache key if GET, the json used as params if JSON.</param>
        /// <param name="setting">Setting parameter to access and create cache key.</param>
        private object[] MapParameters(ParameterInfo[] paramInfo, out string cacheKey, ICacheSetting setting)
        {
            object[] param;
            switch (_contentType)
            {
                case HttpRequestContentType.QueryString:
                    // The key is built from the same collection that supplies the arguments. It
                    // includes the accepted encoding, so gzip and plain bodies are stored
                    // separately.
                    cacheKey = CacheProvider.GetCacheKey(_request.QueryString, _fullHandlerName, _methodName, _compressionEncoding, setting.CacheKeyElements);
                    param = MapParameters(_request.QueryString, paramInfo);
                    break;
                case HttpRequestContentType.Form:
                    _request.GetInput();
                    cacheKey = CacheProvider.GetCacheKey(_request.Form, _fullHandlerName, _methodName, _compressionEncoding, setting.CacheKeyElements);
                    param = MapParameters(_request.Form, paramInfo);
                    break;
                case HttpRequestContentType.Json:
                    string json = _request.GetInput();
                    // The JSON body is deserialized once, and that dictionary feeds both the cache
                    // key and the argument mapping.
                    var dict = Deserialize(json, paramInfo.Length);
                    cacheKey = CacheProvider.GetCacheKey(dict, _fullHandlerName, _methodName, _compressionEncoding, setting.CacheKeyElements);
                    param = MapParameters(dict, paramInfo);
                    break;
                default:
                    // With no parameter source, the key depends only on method and encoding. For
                    // example, "A.B" + "Get" + "result" + the encoding name.
                    cacheKey = _fullMethodName + "result" + CompressionEncoding;
                    param = null;
                    break;
            }

            return param;
        }

        /// <summary>
        /// Deserializes a JSON request into an enumerable key, value list.
        /// </summary>
        /// <param name="json">The JSON request.</param>
        /// <param name="count">The number of parameters contained within this JSON request.</param>
        /// <returns>An struct of enumerable key, value pairs.</returns>
        private Dictionary<string, string> Deserialize(string json, int count)
        {
            return JsonParameterSerializer.Deserialize(json, count);
        }

        /// <summary>
        /// Process result and forces to get string representation then converts input into binary
        /// with encoding UTF8, and is written to the client.
        /// </summary>
        /// <param name="result">The result of the procedure call..</param>
        /// <param name="contentType">The kind of content you are sending to the client.</param>
        private byte[] Serialize(object result, HttpResponseContentType contentType)
        {
            string output = string.Empty;

            switch (contentType)
            {
                #region Cases

                case HttpResponseContentType.Custom:
                    // Custom leaves ContentType to whatever the handler set.
                    output = result.ToString();
                    break;

                case HttpResponseContentType.Json:
                    _response.ContentType = "application/json";
                    output = JsonSerializer.Serialize(result);
                    break;

                case HttpResponseContentType.JavaScript:
                    _response.ContentType = "application/x-javascript";
                    // For a non-string result, "as" gives null and the conversion below falls back
                    // to Convert.ToString. A null result becomes an empty body.
                    output = result as string;
                    break;

                case HttpResponseContentType.Css:
                    _response.ContentType = "text/css";
                    output = result as string;
                    break;

                case HttpResponseContentType.Text:
                    _response.ContentType = "text/plain";
                    output = result as string;
                    break;

                case HttpResponseContentType.Html:
                    _response.ContentType = "text/html";
                    output = result as string;
                    break;

                case HttpResponseContentType.Xml:
                    _response.ContentType = "application/xml";
                    output = result as string;
                    break;

                #endregion
            }

            // UTF-8 matches the Charset set in ProcessRequest.
            return Encoding.UTF8.GetBytes(output ?? Convert.ToString(result));
        }

        /// <summary>
        /// This sets the same content types as Serialize. It is used on cache hits, where Serialize
        /// does not run, so both switches must stay in step.
        /// </summary>
        private void SetResponse(HttpResponseContentType contentType)
        {
            switch (contentType)
            {
                #region Cases

                default:
                    break;

                case HttpResponseContentType.Json:
                    _response.ContentType = "application/json";
                    break;

                case HttpResponseContentType.JavaScript:
                    _response.ContentType = "application/x-javascript";
                    break;

                case HttpResponseContentType.Css:
                    _response.ContentType = "text/css";
                    break;

                case HttpResponseContentType.Text:
                    _response.ContentType = "text/plain";
                    break;

                case HttpResponseContentType.Html:
                    _response.ContentType = "text/html";
                    break;

                case HttpResponseContentType.Xml:
                    _response.ContentType = "application/xml";
                    break;

                #endregion
            }
        }
        #endregion

        #region IHttpHandler Members

        /// <summary>
        /// Enables processing of HTTP Web requests by accessing the current context and processing
        /// the call by invoking the procedure handler. Post-method invokation, the result the data
        /// in converted into string representation and, if cached, sent to the client immediately.
        /// Otherwise, a new method invokation instance is created to get the result. If caching,
        /// we cache the result and send the output to the user.
        /// </summary>
        /// <param name="context">An <see cref="HttpContext"/> object that provides references to this RPC call.</param>
        public void ProcessRequest(HttpContext context)
        {
            _context = context;

            _request = _context.Request;
            _response = _context.Response;
            _session = _context.Session;

            _contentType = _request.GetContentType();
            _compressionEncoding = _request.GetAcceptEncoding();
            // HttpRuntime.Cache is application-wide. The reflection lookups and any cache provider
            // that uses it share this cache.
            _cache = HttpRuntime.Cache;
            _response.Charset = "utf-8";

            // Methods are looked up on, and invoked against, the current handler's runtime type,
            // so methods declared in a subclass are found.
            _handler = _context.CurrentHandler;
            // The method name is the last PathInfo segment without its extension. For example,
            // "/GetUser.json" gives "GetUser".
            _methodName = Path.GetFileNameWithoutExtension(_request.PathInfo);

            // get handler type once per request
            _handlerType = _handler.GetType();
            _fullHandlerName = _handlerType.FullName;
            _fullMethodName = _fullHandlerName + _methodName;

            // reflect methodinfo object and expected parameters per unique request
            var method = GetMethodInfo();

            // Void methods skip caching, serialization and compression, and the response ends with
            // no body.
            bool isVoid = method.IsVoid();

            var paramInfo = GetParameterInfo(method);

            if (isVoid)
            {
                var param = MapParameters(paramInfo);
                try
                {
                    method.Invoke(_handler, param);
                    // Response.End stops the request by throwing ThreadAbortException, so nothing
                    // after it runs.
                    _response.End();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                var attr = GetDataServiceMethodAttribute(method);

                // A CacheDuration of zero or less turns caching off for this method.
                bool cacheable = attr.CacheDuration > 0;

                byte[] writable = null;
                object[] param = null;

                if (cacheable)
                {
                    string key;
                    // Arguments are mapped even on a cache hit, because the key is computed from
                    // the same request data.
                    param = MapParameters(paramInfo, out key, attr);

                    writable = GetCache(key, attr);

                    if (writable != null)
                    {
                        SetResponse(attr.ResponseContentType);

                        // Stored bytes are already compressed when they were gzipped on insert.
                        // Since the key includes the encoding, only gzip clients receive them, so
                        // the header is added again here.
                        if (attr.EnableCompression && _compressionEncoding == CompressionEncoding.GZip)
                        {
                            _response.AppendHeader("Content-Encoding", "gzip");
                        }
                    }
                    else
                    {
                        object result = null;

                        try
                        {
                            result = method.Invoke(_handler, param);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }

                        writable = Serialize(result, attr.ResponseContentType);

                        if (attr.EnableCompression && _compressionEncoding == CompressionEncoding.GZip)
                        {
                            // Compression happens after serialization and before caching, so the
                            // cache holds exactly the bytes sent.
                            writable = Compress(writable);
                            _response.AppendHeader("Content-Encoding", "gzip");
                        }

                        InsertCache(key, writable, attr);
                    }
                }
                else
                {
                    param = MapParameters(paramInfo);

                    object result = null;

                    try
                    {
                        result = method.Invoke(_handler, param);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    writable = Serialize(result, attr.ResponseContentType);

                    if (attr.EnableCompression && _compressionEncoding == CompressionEncoding.GZip)
                    {
                        writable = Compress(writable);
                        _response.AppendHeader("Content-Encoding", "gzip");
                    }
                }

                // Every non-void path reaches this point with writable set, whether from the cache
                // or freshly serialized.
                _response.BinaryWrite(writable);
                _response.End();
            }
        }

        #endregion
    }
}
