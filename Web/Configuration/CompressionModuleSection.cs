using System.Configuration;

namespace Syvevia.Web.Configuration
{
    /// <summary>
    /// The web.config section for our compression module settings.
    /// </summary>
    public sealed class CompressionModuleSection : ConfigurationSection
    {
        /// <summary>
        /// File extension to intercept of our modules HttpResponse filter.
        /// </summary>
        [ConfigurationProperty("ext", IsRequired = true, DefaultValue = ".aspx")]
        public string Extensions
        {
            // The value comes from the indexer; "as" yields null rather than throwing when the
            // stored value is not a string.
            get { return this["ext"] as string; }
        }
    }
}
