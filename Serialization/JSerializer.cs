/*
 * Wraps one Newtonsoft.Json JsonSerializer for typed and untyped reading and for writing JSON. It
 * also turns a flat JSON object into a string dictionary through JReader.
 */
using Syvevia.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using Syvevia.Serialization.Json;

namespace Syvevia.Serialization
{
    class JSerializer : IJsonSerializer, IJsonParameterSerializer
    {
        private JsonSerializer _serializer;

        internal JSerializer()
        {
            _serializer = new JsonSerializer();
        }

        public T Deserialize<T>(string json)
        {
            // The cast unboxes the untyped result, so a JSON null for a value-type T throws.
            return (T)Deserialize(json, typeof(T));
        }

        public object Deserialize(string json, System.Type type)
        {
            System.IO.StringReader reader = new System.IO.StringReader(json);
            JsonReader jsonReader = new JsonTextReader(reader);

            return _serializer.Deserialize(jsonReader, type);
        }

        public string Serialize(object value)
        {
            System.IO.StringWriter writer = new System.IO.StringWriter();
            _serializer.Serialize(writer, value);

            return writer.ToString();
        }

        public Dictionary<string, string> Deserialize(string json, int count)
        {
            // count is passed to JReader unchanged. The dictionary gets one entry per pair,
            // holding the string in each pair's Value.Value.
            var pairs = new JReader().Deserialize(json, count);
            var values = new Dictionary<string, string>(pairs.Count);
            foreach (var pair in pairs)
            {
                values.Add(pair.Key, pair.Value.Value);
            }

            return values;
        }
    }
}
