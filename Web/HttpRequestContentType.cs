namespace Syvevia.Web{
    /// <summary>
    /// Defines how to interpret a HTTP request
    /// </summary>
    public enum HttpRequestContentType{
        /// <summary>
        /// Unknown is 0, the value of an unset field.
        /// </summary>
        Unknown = 0,
        Json = 1,
        Form = 2,
        QueryString = 3,
        None = 4
    }
}
