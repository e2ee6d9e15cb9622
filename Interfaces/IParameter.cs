using System.Collections.Specialized;

namespace Syvevia.Interfaces
{
    /// <summary>
    /// Base interface for classes that used for supporting data service method parameter.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// Gets the cache key associated with the current method parameter.
        /// </summary>
        /// <param name="fullMethodName">
        /// Full method name.
        /// </param>
        /// <param name="inputs">
        /// Aggregator for inputs passed from client to server.
        /// </param>
        /// <returns>
        /// </returns>
        string GetCacheKey(string fullMethodName, NameValueCollection inputs);

        /// <summary>
        /// Clone itself.
        /// </summary>
        /// <returns>
        /// Cloned object.
        /// </returns>
        object Clone();
    }
}
