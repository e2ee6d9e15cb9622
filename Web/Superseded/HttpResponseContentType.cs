using System.Web;
using Syvevia.Web;

namespace Syvevia.Web
{
    /// <summary>
    /// Response content kinds to produce; Json is the zero default.
    /// </summary>
    public enum HttpResponseContentType
    {
        Json,
        JavaScript,
        Css,
        Text,
        Html,
        Xml
    }
}
