/*
 * Configuration counterpart of the markup group: a collection of res elements keyed by Path, with
 * an enable-processing attribute that defaults to true. It implements IList<IClientResource> so
 * ClientResourceManager can treat configured and markup groups alike. Only the explicit indexer
 * getter and the inherited Count work; the other IList members throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

#pragma warning disable 1591

namespace Syvevia.Web.Configuration {
    public sealed class ClientResourceGroup : ConfigurationElementCollection, IList<IClientResource> {
        [ConfigurationProperty("enable-processing", DefaultValue = true)]
        public bool EnableProcessing { get { return (bool) this["enable-processing"]; } }

        protected override string ElementName { get { return "res"; } }
        protected override ConfigurationElement CreateNewElement() { return new ClientResource(); }
        public void Add(ClientResource element) { BaseAdd(element); }
        /// <summary>
        /// With BasicMap, res children are listed directly inside the group, without add, remove or
        /// clear tags.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType { get { return ConfigurationElementCollectionType.BasicMap; } }
        public new ClientResource this[int index] {
            get { return BaseGet(index) as ClientResource; }
            // Assigning replaces any element at that index by removing it first, then inserting
            // the new one at the same position.
            set { if(BaseGet(index) != null) BaseRemoveAt(index); BaseAdd(index, value);}
        }
        /// <summary>
        /// Entries are keyed by their Path attribute.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element) { return ((ClientResource)element).Path; }

        #region Implementation of IList<IClientResource>
        IClientResource IList<IClientResource>.this[int index] { get { return BaseGet(index) as ClientResource; } set { throw new NotSupportedException();  } }
        public void Add(IClientResource item) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        public bool Contains(IClientResource item) { throw new NotSupportedException(); }
        public void CopyTo(IClientResource[] array, int arrayIndex) { throw new NotSupportedException(); }
        public bool IsReadOnly { get { throw new NotSupportedException(); } }
        public bool Remove(IClientResource item) { throw new NotSupportedException(); }
        /// <summary>
        /// This hides the inherited enumerator, so foreach over a variable of this type throws.
        /// </summary>
        public new IEnumerator<IClientResource> GetEnumerator() { throw new NotSupportedException(); }
        public int IndexOf(IClientResource item) { throw new NotSupportedException(); }
        public void Insert(int index, IClientResource item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        #endregion
    }
}
