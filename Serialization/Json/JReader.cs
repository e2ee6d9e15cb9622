/*
 * Reads a JSON object token by token and maps each top-level property name to its value as a
 * string. Scalars are stored as their text. Nested objects are rebuilt into compact JSON in a
 * StringBuilder as their tokens arrive. Arrays are read whole through JToken. All parse state
 * lives in fields, and _depth returns to -1 once the root object closes, so one instance handles
 * one Deserialize call at a time.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Syvevia.Serialization.Json
{
    public class JReader : IJsonReader
    {
        private JsonReader _reader;
        private StringReader _sr;
        private Dictionary<string, JPair> _params;
        /// <summary>
        /// -1 means outside the root; the root's StartObject raises it to 0, which marks top-level
        /// properties.
        /// </summary>
        private int _depth = -1;
        private string _property;
        private string _value;
        private StringBuilder _sb;
        private JsonToken _lastToken;
        /// <summary>
        /// Initial StringBuilder capacity for each nested object value; the parameterless
        /// constructor uses 256.
        /// </summary>
        private int _size;

        public JReader()
        {
            _size = 256;
        }

        public JReader(int size)
        {
            _size = size;
        }

        public Dictionary<string, JPair> Deserialize(string json, int size)
        {
            _params = new Dictionary<string, JPair>(size);
            _sr = new StringReader(json);
            _reader = new JsonTextReader(_sr);
            // DateParseHandling.None keeps date-like strings as String tokens, so their text
            // passes through unaltered instead of becoming DateTime.
            _reader.DateParseHandling = DateParseHandling.None;
            while (_reader.Read())
            {
                var tokenType = _reader.TokenType;
                switch (tokenType)
                {
                    case JsonToken.StartObject:
                        _depth++;
                        // Depth 1 is an object that is the value of a top-level property, so it
                        // starts a new builder; deeper objects append to that same builder.
                        if (_depth == 1)
                        {
                            _sb = new StringBuilder(_size);
                            _sb.Append("{");
                        }
                        else if (_depth > 1)
                        {
                            _sb.Append("{");
                        }
                        _lastToken = tokenType;
                        break;
                    case JsonToken.EndObject:
                        _depth--;
                        // Back at depth 0, the nested object for _property is complete, e.g.
                        // {"a":{"b":1}} stores "a" → {"b":1}.
                        if (_depth == 0)
                        {
                            _sb.Append("}");
                            _value = _sb.ToString();
                            // Dictionary.Add throws on a duplicate top-level name.
                            _params.Add(_property, new JPair(_value, _depth));
                        }
                        else if (_depth > 0)
                        {
                            _sb.Append("}");
                        }
                        _lastToken = tokenType;
                        break;
                    case JsonToken.PropertyName:
                        if (_depth == 0)
                            _property = _reader.Value.ToString();
                        else
                        {
                            // A comma precedes every property except an object's first, recognised
                            // by the previous token being StartObject.
                            if (_lastToken != JsonToken.StartObject)
                                _sb.Append(",");
                            _sb.Append("\"");
                            _sb.Append(_reader.Value as string);
                            _sb.Append("\"");
                            _sb.Append(":");
                        }
                        _lastToken = tokenType;
                        break;
                    case JsonToken.String:
                        _value = _reader.Value as string;
                        if (_depth == 0)
                            _params.Add(_property, new JPair(_value, _depth));
                        else
                        {
                            // JsonConvert.ToString re-quotes and escapes the string for the
                            // rebuilt JSON.
                            _sb.Append(JsonConvert.ToString(_value));
                        }
                        _lastToken = tokenType;
                        break;
                    case JsonToken.Integer:
                    case JsonToken.Float:
                    case JsonToken.Boolean:
                    case JsonToken.Null:
                    case JsonToken.Undefined:
                        // Top-level values use .NET ToString, so true is stored as "True", while
                        // nested ones use JSON literals such as true; null and undefined become a
                        // null string.
                        _value = _reader.Value == null ? null : _reader.Value.ToString();
                        if (_depth == 0)
                            _params.Add(_property, new JPair(_value, _depth));
                        else
                        {
                            _sb.Append(JsonConvert.ToString(_reader.Value));
                        }
                        _lastToken = tokenType;
                        break;
                    case JsonToken.StartArray:
                        // ReadFrom consumes the whole array and leaves the reader on its EndArray,
                        // so the loop never sees the items.
                        _value = JToken.ReadFrom(_reader).ToString(Formatting.None);
                        if (_depth == 0)
                            _params.Add(_property, new JPair(_value, _depth));
                        else
                            _sb.Append(_value);
                        _lastToken = tokenType;
                        break;
                }
            }
            return _params;
        }
    }

    /// <summary>
    /// Every pair created by JReader records depth 0, since values are added only at the top level.
    /// </summary>
    public class JPair
    {
        private string _value;
        private int _depth;

        public string Value
        {
            get { return _value; }
        }

        public int Depth
        {
            get { return _depth; }
        }

        public JPair(string value, int depth)
        {
            _depth = depth;
            _value = value;
        }

    }
}
