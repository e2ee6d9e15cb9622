using System.Collections.Specialized;
using System.Reflection;

namespace Syvevia.Serialization
{
    /// <summary>
    /// Maps query string or form parameters to the actual method parameters.
    /// </summary>
    public interface IParameterMappingResolver
    {
        /// <summary>
        /// Values are matched by parameter name, and the result is ordered like paramInfo.
        /// </summary>
        object[] Map(NameValueCollection paramList, ParameterInfo[] paramInfo);
    }
}
