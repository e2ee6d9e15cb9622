/*
 * Turns a JSON object of named arguments into an object array whose order matches a method's
 * parameter list. JReader first flattens the top-level properties into string values keyed by
 * name. Each parameter is then looked up by its own name. Object-coded types go to the JSON
 * serializer, and the rest are converted from text by their type code.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Reflection;
using Syvevia.Utils;

namespace Syvevia.Serialization.Json
{
    public class JParameterSerializer
    {
        private JReader _reader;
        private IJsonSerializer _serializer;

        public JParameterSerializer(int length)
        {
            _reader = new JReader(length);
            _serializer = new JSerializer();
        }

        public JParameterSerializer(int length, IJsonSerializer serializer)
        {
            _reader = new JReader(length);
            _serializer = serializer;
        }

        public object[] Deserialize(string json, ParameterInfo[] parameters)
        {
            // The parameter count is only a capacity hint for the dictionary; the JSON may hold
            // more or fewer properties.
            var pairs = _reader.Deserialize(json, parameters.Length);
            object[] obj = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var info = parameters[i];
                var name = info.Name;
                var parameterType = info.ParameterType;
                var code = Type.GetTypeCode(parameterType);
                object result = null;
                switch (code)
                {
                    // Classes, arrays and Nullable<T> report TypeCode.Object, so their JSON text
                    // is deserialized, while strings, numbers and booleans take the conversion
                    // path.
                    case TypeCode.Object:
                        // The dictionary indexer throws KeyNotFoundException when the JSON lacks a
                        // property named like the parameter.
                        result = _serializer.Deserialize(pairs[name].Value, parameterType);
                        break;
                    default:
                        result = UString.ConvertTo(pairs[name].Value, code);
                        break;
                }
                obj[i] = result;
            }
            return obj;
        }
    }

    public interface IJsonReader
    {
        Dictionary<string, JPair> Deserialize(string json, int size);
    }
}
