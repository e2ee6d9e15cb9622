/*
 * Kinds of response body a data service method can declare.
 */
namespace Syvevia.Web{
    public enum HttpResponseContentType {
        Custom = 0,
        Json = 1,
        JavaScript = 2,
        Css = 3,
        Text = 4,
        Html = 5,
        Xml = 6,
    }
}
