/*
 * Section group exposing its clientResource child as a ClientResourceSection, or null when that
 * section is another type.
 */
using System.Configuration;

namespace Syvevia.Settings
{
    public sealed class SectionGroup : ConfigurationSectionGroup
    {
        [ConfigurationProperty("clientResource")]
        public ClientResourceSection ClientResource
        {
            get
            {
                return this.Sections["clientResource"] as ClientResourceSection;
            }
        }
    }
}
