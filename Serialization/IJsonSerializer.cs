using System;

namespace Syvevia.Serialization
{
    /// <summary>
    /// Interface for classes that can serialize data for sending to client.
    /// </summary>
    public interface IJsonSerializer
    {
        /// <summary>
        /// Deserializes specified value to an object.
        /// </summary>
        /// <param name="value">
        /// The value to be deserialized.
        /// </param>
        /// <param name="type">
        /// The type the value to be deserialized to.
        /// </param>
        /// <returns>
        /// The deserialized object.
        /// </returns>
        object Deserialize(string value, Type type);

        /// <summary>
        /// Serializes the specified object into its string representation.
        /// </summary>
        /// <param name="obj">
        /// The object to be serialized.
        /// </param>
        /// <returns>
        /// String representation of serialized object.
        /// </returns>
        string Serialize(object obj);
    }
}
