/*
 * Exposes the syvevia.web configuration sections. The instance properties look sections up by name
 * within this group, while the static ones call ConfigurationManager.GetSection with the full
 * group/section path; ClientResourceManager and CompressionModule read their settings through the
 * static ones. Every lookup uses an as cast, so a missing or differently typed section comes back
 * as null.
 */
using System.Configuration;
using Syvevia.Configuration;

#pragma warning disable 1591

namespace Syvevia.Web.Configuration {
    public sealed class SyveviaWebSectionGroup : ConfigurationSectionGroup {
        #region Properties
        [ConfigurationProperty("client-res")]
        public ClientResourceSection ClientResourceSection { get { return Sections["client-res"] as ClientResourceSection; } }
        [ConfigurationProperty("reflection")]
        public ReflectionSection ReflectionSection { get { return Sections["reflection"] as ReflectionSection; }  }
        [ConfigurationProperty("compression-module")]
        public CompressionModuleSection CompressionModuleSection { get { return Sections["compression-module"] as CompressionModuleSection; } }
        #endregion
        public static ClientResourceSection ClientResource { get { return ConfigurationManager.GetSection("syvevia.web/client-res") as ClientResourceSection; }}
        public static ReflectionSection Reflection { get { return ConfigurationManager.GetSection("syvevia.web/reflection") as ReflectionSection; } }
        public static CompressionModuleSection CompressionModule { get { return ConfigurationManager.GetSection("syvevia.web/compression-module") as CompressionModuleSection; }}
    }
}
