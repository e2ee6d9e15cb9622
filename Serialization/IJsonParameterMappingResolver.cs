using System.Collections.Generic;
using System.Reflection;

namespace Syvevia.Serialization
{
    /// <summary>
    /// Maps JSON parameters to the actual method parameters.
    /// </summary>
    public interface IJsonParameterMappingResolver
    {
        /// <summary>
        /// Values are matched by parameter name, and the result is ordered like paramInfo.
        /// </summary>
        object[] Map(Dictionary<string, string> paramList, ParameterInfo[] paramInfo, IJsonSerializer serializer);
    }
}
