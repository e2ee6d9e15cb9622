using System;
using System.Collections.Specialized;
using System.Web;

namespace Syvevia.Interfaces
{
    /// <summary>
    /// Interface for classes that can serialize data for sending to client.
    /// </summary>
    public interface IFormSerializer
    {
        /// <summary>
        /// Deserializes specified value to an object.
        /// </summary>
        /// <param name="inputType">
        /// The type the value to be deserialized to.
        /// </param>
        /// <param name="inputs">
        /// Incoming form data.
        /// </param>
        /// <param name="context">
        /// Current context.
        /// </param>
        /// <returns>
        /// The deserialized object.
        /// </returns>
        object Deserialize(Type inputType, NameValueCollection inputs, HttpContext context);
    }
}
