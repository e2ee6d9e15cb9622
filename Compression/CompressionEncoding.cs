namespace Syvevia.Compression {
    /// <summary>
    /// Types of content encoding that a client accepts.
    /// </summary>
    public enum CompressionEncoding {
        /// <summary>
        /// Zero, so an unset value means no compression.
        /// </summary>
        None = 0,
        GZip = 1,
    }
}
