using Syvevia.Interfaces;
using Newtonsoft.Json;

namespace Syvevia.Serialization
{
    class JSerializer : IJsonSerializer
    {
        private JsonSerializer _serializer;

        internal JSerializer()
        {
            _serializer = new JsonSerializer();
        }

        public T Deserialize<T>(string json)
        {
            return (T)Deserialize(json, typeof(T));
        }

        public object Deserialize(string json, System.Type type)
        {
            System.IO.StringReader reader = new System.IO.StringReader(json);
            JsonReader jsonReader = new JsonReader(reader);

            return _serializer.Deserialize(jsonReader, type);
        }

        public string Serialize(object value)
        {
            System.IO.StringWriter writer = new System.IO.StringWriter();
            _serializer.Serialize(writer, value);

            return writer.ToString();
        }
    }
}
