/*
 * Reads the scriptSetting configuration section: a js collection of script entries carrying the
 * combineScripts and loadPageScript flags, and a css collection of entries. Both collections
 * create ClientResourceElement items keyed by their Path. ScriptManager reads them by index
 * through the typed indexers.
 */
using System.Configuration;

namespace Syvevia.Settings
{
    public class ScriptSetting : ConfigurationSection
    {
        /// <summary>
        /// Loaded once when the type is first used. The as cast yields null when the section is
        /// missing or of another type, and Setting then returns null.
        /// </summary>
        private static ScriptSetting _scriptSetting = ConfigurationManager.GetSection("scriptSetting") as ScriptSetting;

        public static ScriptSetting Setting => _scriptSetting;

        [ConfigurationProperty("js")]
        public JavaScriptCollection JavaScripts
        {
            get { return (JavaScriptCollection)this["js"]; }
        }

        [ConfigurationProperty("css")]
        public CSSCollection CSS
        {
            get { return (CSSCollection)this["css"]; }
        }
    }

    public sealed class ScriptElement : ConfigurationElement
    {
        /// <summary>
        /// 获取规则
        /// </summary>
        [ConfigurationProperty("path", IsRequired = true)]
        public string Path
        {
            get { return (string)this["path"]; }
            set { this["path"] = value; }
        }
    }

    public sealed class JavaScriptCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// When true, ScriptManager sends the configured scripts as one js.axd request instead of
        /// one tag each.
        /// </summary>
        [ConfigurationProperty("combineScripts", DefaultValue = false)]
        public bool CombineScripts
        {
            get { return (bool)this["combineScripts"]; }
            set { this["combineScripts"] = value; }
        }

        /// <summary>
        /// When true, ScriptManager also queues the script named by the page's js query value.
        /// </summary>
        [ConfigurationProperty("loadPageScript", DefaultValue = false)]
        public bool LoadPageScript
        {
            get { return (bool)this["loadPageScript"]; }
            set { this["loadPageScript"] = value; }
        }

        /// <summary>
        /// Child elements of the js section are named script.
        /// </summary>
        protected override string ElementName => "script";

        protected override ConfigurationElement CreateNewElement()
        {
            return new ClientResourceElement();
        }

        public void Add(ClientResourceElement element)
        {
            BaseAdd(element);
        }

        /// <summary>
        /// BasicMap means entries are written directly as elements, with no add, remove or clear
        /// directives.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

        public ClientResourceElement this[int index]
        {
            get { return (ClientResourceElement)BaseGet(index); }
            // Setting an index replaces any element already there with the new one at the same
            // position.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Entries are keyed by their Path value.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as ClientResourceElement).Path;
        }
    }

    public sealed class CSSCollection : ConfigurationElementCollection
    {
        [ConfigurationProperty("combine", DefaultValue = false)]
        public bool Combine => (bool)this["combine"];

        /// <summary>
        /// Entries under css are also written as script elements.
        /// </summary>
        protected override string ElementName => "script";

        protected override ConfigurationElement CreateNewElement()
        {
            return new ClientResourceElement();
        }

        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;


        public ClientResourceElement this[int index]
        {
            get { return (ClientResourceElement)BaseGet(index); }
            set
            {
                // As in the js collection, an existing element at the index is removed before the
                // new one is inserted there.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as ClientResourceElement).Path;
        }
    }
}
