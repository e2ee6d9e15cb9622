/*
 * Contract for gzip-compressing response bytes, implemented by CompressionProvider.
 */
namespace Syvevia.Compression {
    public interface ICompressionProvider {
        byte[] GZipCompress(byte[] data);
    }
}
