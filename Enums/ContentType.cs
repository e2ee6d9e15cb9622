namespace Syvevia.Enums
{
    /// <summary>
    /// Content types related to incoming requests.
    /// </summary>
    public enum ContentType : byte
    {
        /// <summary>
        /// Content type is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Content type is JSON.
        /// </summary>
        Json,

        /// <summary>
        /// Content type is Form.
        /// </summary>
        Form,

        /// <summary>
        /// Content type is JavaScript-script.
        /// </summary>
        JavaScript,

        /// <summary>
        /// Content type is CSS.
        /// </summary>
        Css
    }


    /// <summary>
    /// HTTP methods exchanged between client and server.
    /// </summary>
    public enum HttpMethodType : byte
    {
        /// <summary>
        /// HTTP method not recognized.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// HTTP method is GET.
        /// </summary>
        GET,

        /// <summary>
        /// HTTP method is POST.
        /// </summary>
        POST
    }
}
