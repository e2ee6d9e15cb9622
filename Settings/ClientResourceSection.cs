/*
 * Reads the syvevia.common/clientResource configuration section once into a static field and
 * exposes its js and css resource collections.
 */
using System.Configuration;

namespace Syvevia.Settings
{
    public sealed class ClientResourceSection : ConfigurationSection
    {
        /// <summary>
        /// Null if the section is absent or not a ClientResourceSection, because of the as cast.
        /// </summary>
        private static ClientResourceSection _setting = ConfigurationManager.GetSection(
            "syvevia.common/clientResource") as ClientResourceSection;

        public static ClientResourceSection Setting
        {
            get
            {
                return _setting;
            }
        }

        [ConfigurationProperty("js")]
        public JavaScriptCollection JavaScripts
        {
            get
            {
                return (JavaScriptCollection)this["js"];
            }
        }

        [ConfigurationProperty("css")]
        public CSSCollection CSS
        {
            get
            {
                return (CSSCollection)this["css"];
            }
        }
    }
}
