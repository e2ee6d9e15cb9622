using System.Configuration;
using Syvevia.Configuration;

#pragma warning disable 1591

namespace Syvevia.Web.Configuration {
    /// <summary>
    /// Syvevia Client Resource Section Configuration
    /// </summary>
    public sealed class ClientResourceSection : BaseSection{
        [ConfigurationProperty("js")]
        public ClientResourceGroupCollection JavaScript { get { return this["js"] as ClientResourceGroupCollection; } set { this["js"] = value; }}

        [ConfigurationProperty("css")]
        public ClientResourceGroupCollection Css { get { return this["css"] as ClientResourceGroupCollection; } set { this["css"] = value; } }
    }
}
