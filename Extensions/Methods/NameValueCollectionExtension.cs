/*
 * Reads a named value, giving an empty string in place of null when the name is absent.
 */
using System.Collections.Specialized;

namespace Syvevia.Extensions.Methods {
    public static class NameValueCollectionExtension {
        public static string GetValue(this NameValueCollection collection, string name) {
            return collection[name] ?? string.Empty;
        }
    }
}
