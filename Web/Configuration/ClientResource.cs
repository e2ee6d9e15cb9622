using System.Configuration;

namespace Syvevia.Web.Configuration
{
    /// <summary>
    /// Defines the properties of an element in our configuration section.
    /// </summary>
    public sealed partial class ClientResource : ConfigurationElement, IClientResource
    {
        /// <summary>
        /// Gets the client resource path.
        /// </summary>
        [ConfigurationProperty("path", IsRequired = true)]
        public string Path
        {
            // Because the attribute is required, loading fails on an element without a path. The
            // "as" cast yields null for a non-string value.
            get { return this["path"] as string; }
            set { this["path"] = value; }
        }
    }
}
