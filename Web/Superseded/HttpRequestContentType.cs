using System.Web;

namespace Syvevia.Web
{
    /// <summary>
    /// Sources a request's parameters can come from; Unknown is the zero default.
    /// </summary>
    public enum HttpRequestContentType
    {
        Unknown,
        Json,
        Form,
        QueryString
    }
}
