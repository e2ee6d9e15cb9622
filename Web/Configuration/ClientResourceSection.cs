using System.Configuration;

namespace Syvevia.Web.Configuration
{
    /// <summary>
    /// Defines a section in our web.config element to specify parameters for handling client resources.
    /// </summary>
    public sealed partial class ClientResourceSection
    {
        /// <summary>
        /// Gets a list of JavaScript files that should be concatenated together.
        /// </summary>
        [ConfigurationProperty("js")]
        public ClientResourceGroupCollection JavaScript
        {
            // The "as" cast yields null instead of throwing. ClientResourceManager emits these
            // groups before any script groups added in code.
            get { return this["js"] as ClientResourceGroupCollection; }
            set { this["js"] = value; }
        }

        /// <summary>
        /// Gets a list of CSS files that should be concatenated together.
        /// </summary>
        [ConfigurationProperty("css")]
        public ClientResourceGroupCollection Css
        {
            // The "as" cast yields null instead of throwing. These groups are written after every
            // script tag.
            get { return this["css"] as ClientResourceGroupCollection; }
            set { this["css"] = value; }
        }
    }
}
