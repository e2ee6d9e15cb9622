using Syvevia.Utils;

namespace Syvevia.Compression
{
    /// <summary>
    /// Default compression of data service responses. Implement <see cref="ICompressionProvider"/> to provide another one.
    /// </summary>
    public class CompressionProvider : ICompressionProvider
    {
        /// <summary>
        /// Compresses the data with gzip.
        /// </summary>
        /// <param name="data">The data to compress.</param>
        /// <returns>The gzip compressed data.</returns>
        public virtual byte[] GZipCompress(byte[] data)
        {
            // Virtual so a subclass can swap the algorithm. The default delegates to
            // UHttp.GZipCompress.
            return UHttp.GZipCompress(data);
        }
    }
}
