/*
 * Configuration element for one client resource: a required path attribute and an isDynamic flag,
 * default false. ClientResourceManager uses the flag to give a resource its own tag instead of
 * joining the combined res.axd URL.
 */
using System.Configuration;

namespace Syvevia.Settings
{
    public sealed class ClientResourceElement : ConfigurationElement
    {
        [ConfigurationProperty("path", IsRequired = true)]
        public string Path
        {
            get
            {
                return this["path"] as string;
            }
            set
            {
                this["path"] = value;
            }
        }

        [ConfigurationProperty("isDynamic", DefaultValue = false)]
        public bool IsDynamic
        {
            get
            {
                return (bool)this["isDynamic"];
            }
            set
            {
                this["isDynamic"] = value;
            }
        }
    }
}
