using System;
using System.Threading;
using System.Web;
using Syvevia.Serialization;
using Syvevia.Serialization.Json;
using Syvevia.Web.Caching;
using Syvevia.Compression;

namespace Syvevia.Web
{
    /// <summary>
    /// An HTTP handler for remote procedure calls, implementing <see cref="IHttpAsyncHandler"/> interface.
    /// This class can issue asynchronous data service handling of procedure calls.
    /// 
    /// A DataService object alters the request <see cref="HttpContext"/> and proccesses the request by
    /// invoking your procedure handler. Afterwards, the result of the handler is parsed into your specified content type (mime)
    /// and is sent to the client.
    /// </summary>
    public class AsyncDataService : DataService, IHttpAsyncHandler
    {
        /// <summary>
        /// Constructs a new data service with default plugins.
        /// </summary>
        public AsyncDataService() 
        {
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
        /// assign your instance of <see cref="AsyncDataService"/> to <see cref="DataServiceHandlerFactory.AsyncDataService">DataServiceHandlerFactory.AsyncDataService</see>.</remarks>
        public AsyncDataService(IParameterMappingResolver paramMappingResolver, IJsonParameterMappingResolver jsonParamMappingResolver, IJsonParameterSerializer jsonParamSerializer, IJsonSerializer jsonSerializer, ICacheProvider cacheProvider, ICompressionProvider compressionProvider)
            : base(paramMappingResolver, jsonParamMappingResolver, jsonParamSerializer, jsonSerializer, cacheProvider, compressionProvider)
        {
        }

        /// <summary>
        /// Initiates an asynchronous call to the HTTP handler.
        /// </summary>
        /// <param name="context">The <see cref="HttpContext"/> object that provides references to this RPC call.</param>
        /// <param name="cb">The <see cref="AsyncCallback"/> to invoke when the handler is complete.</param>
        /// <param name="extraData">Extra data passed to this method.</param>
        /// <returns>An <see cref="IAsyncResult"/> that contains information about the status of the process.</returns>
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            // Kept in a field because EndProcessRequest must call EndInvoke on the very delegate
            // that began the call. Each Begin replaces it.
            del = new AsyncTaskDelegate(ProcessRequestOnDelegateThread);

            // Runs on a thread-pool thread. cb is called when it ends, and extraData becomes the
            // result's AsyncState.
            return del.BeginInvoke(context, cb, extraData);
        }

        /// <summary>
        /// Provides an end method for an asynchronous operation.
        /// </summary>
        /// <param name="result">An object containing information about the asynchronous operation.</param>
        public void EndProcessRequest(IAsyncResult result)
        {
            // Waits for the call if it is still running, and rethrows any exception ProcessRequest
            // left unhandled.
            del.EndInvoke(result);
        }

        #region Private Methods

        /// <summary>
        /// Runs <see cref="DataService.ProcessRequest"/> on the delegate's thread. Response.End() ends the request by aborting
        /// that thread, so the abort is reset there and the request completes through <see cref="EndProcessRequest"/>.
        /// </summary>
        private void ProcessRequestOnDelegateThread(HttpContext context)
        {
            try
            {
                ProcessRequest(context);
            }
            catch (ThreadAbortException)
            {
                // Without the reset, the abort is raised again at the end of this catch block and
                // would reach EndInvoke as an error.
                Thread.ResetAbort();
            }
        }

        private AsyncTaskDelegate del;

        /// <summary>
        /// Matches ProcessRequestOnDelegateThread, so BeginInvoke and EndInvoke exist for it.
        /// </summary>
        protected delegate void AsyncTaskDelegate(HttpContext context);

        #endregion
    }
}
