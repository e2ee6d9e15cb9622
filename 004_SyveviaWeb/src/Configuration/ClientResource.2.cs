using System.Configuration;

#pragma warning disable 1591

namespace Syvevia.Web.Configuration {
    public sealed class ClientResource : ConfigurationElement, IClientResource {
        public ClientResource() { }

        [ConfigurationProperty("path")]
        public string Path { get { return base["path"] as string; } set { base["path"] = value; } }
    }
}
