using System.Collections.Generic;

namespace Syvevia.Serialization.Json
{
    /// <summary>
    /// Splits client-posted JSON parameters into name, value pairs.
    /// </summary>
    public interface IJsonParameterSerializer
    {
        /// <summary>
        /// Deserializes the top-level properties of a JSON object; a nested object is kept as its JSON text.
        /// </summary>
        /// <param name="json">The JSON request.</param>
        /// <param name="count">The number of parameters contained within this JSON request.</param>
        Dictionary<string, string> Deserialize(string json, int count);
    }
}
