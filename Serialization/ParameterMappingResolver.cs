/*
 * Turns client parameters into the argument array for a reflected method. Each public Map overload
 * wraps its source in a name-to-string lookup and hands it to one private loop. The form overload
 * always uses the JSerializer held by this resolver instance. The JSON overload uses whatever
 * serializer the caller passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using Syvevia.Utils;

namespace Syvevia.Serialization
{
    /// <summary>
    /// Maps client parameters to the actual method parameters by name: a primitive is converted from its string,
    /// any other type is deserialized from its JSON text.
    /// </summary>
    public class ParameterMappingResolver : IParameterMappingResolver, IJsonParameterMappingResolver
    {
        private IJsonSerializer _serializer = new JSerializer();

        public object[] Map(NameValueCollection paramList, ParameterInfo[] paramInfo)
        {
            return Map(name => paramList[name], paramInfo, _serializer);
        }

        public object[] Map(Dictionary<string, string> paramList, ParameterInfo[] paramInfo, IJsonSerializer serializer)
        {
            // A name that is not in the dictionary yields null instead of throwing. This matches
            // how the NameValueCollection indexer answers an absent key.
            return Map(name => paramList.ContainsKey(name) ? paramList[name] : null, paramInfo, serializer);
        }

        private static object[] Map(Func<string, string> getValue, ParameterInfo[] parameters, IJsonSerializer serializer)
        {
            object[] obj = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var info = parameters[i];
                var code = Type.GetTypeCode(info.ParameterType);
                var value = getValue(info.Name);
                // Arguments land in the method's parameter order, whatever order the client sent
                // them in. A TypeCode.Object parameter has its text deserialized as JSON. Any
                // other parameter is converted from its string using its TypeCode.
                obj[i] = code == TypeCode.Object ? serializer.Deserialize(value, info.ParameterType) : UString.ConvertTo(value, code);
            }
            return obj;
        }
    }
}
