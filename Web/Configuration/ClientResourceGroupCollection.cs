/*
 * Collection of group elements, each of them a configured ClientResourceGroup, as returned for a
 * section's JavaScript and Css lists.
 */
using System.Configuration;

#pragma warning disable 1591

namespace Syvevia.Web.Configuration {
    public sealed class ClientResourceGroupCollection : ConfigurationElementCollection {
        protected override string ElementName { get { return "group"; } }
        protected override ConfigurationElement CreateNewElement() {  return new ClientResourceGroup(); }
        public void Add(ClientResourceGroup element) { BaseAdd(element); }

        public override ConfigurationElementCollectionType CollectionType { get { return ConfigurationElementCollectionType.BasicMap; } }

        public new ClientResourceGroup this[int index] {
            get { return BaseGet(index) as ClientResourceGroup; }
            set {if(BaseGet(index) != null) BaseRemoveAt(index); BaseAdd(index,value);}
        }

        static int _id;
        /// <summary>
        /// Each group gets a fresh key from a static counter shared by all instances, so two groups
        /// with identical contents still get distinct keys; the counter only grows while the
        /// process runs.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element) { return ++_id; }
    }
}
