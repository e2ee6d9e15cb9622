/*
 * A group of script or stylesheet paths declared in page markup, filled by the ASP.NET parser
 * through Group and exposed to ClientResourceManager as an IList<IClientResource>. Only the
 * indexer getter and Count work; every other IList member throws NotSupportedException. Consumers
 * must therefore walk it by index up to Count, not with foreach.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI;

namespace Syvevia.Web{
    [ToolboxData("<{0}:ClientResourceGroup runat=\"server\"></{0}:ClientResourceGroup>")]
    [ParseChildren(true, DefaultProperty = "Group")]
    [PersistChildren(false)]
    public sealed class ClientResourceGroup : IList<IClientResource> {
        private List<ClientResource> _group = new List<ClientResource>(4);
        /// <summary>
        /// True by default: the manager hands the whole group to HtmlBuilder in one call, while
        /// false makes it emit one tag per resolved path.
        /// </summary>
        private bool _enableProcessing = true;

        public ClientResourceGroup(){}

        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        public List<ClientResource> Group { get { return _group; } }

        public bool EnableProcessing { get {return _enableProcessing; } set { _enableProcessing = value;} }

        #region Implementation of IList<IClientResource>
        /// <summary>
        /// The getter returns the ClientResource as its interface; assigning through the interface
        /// throws.
        /// </summary>
        public IClientResource this[int index] { get { return _group[index]; }set { throw new NotSupportedException(); }}
        public int Count { get { return _group.Count; } }
        public int IndexOf(IClientResource item) { throw new NotSupportedException(); }
        public void Insert(int index, IClientResource item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public void Add(IClientResource item) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        public bool Contains(IClientResource item) { throw new NotSupportedException(); }
        public void CopyTo(IClientResource[] array, int arrayIndex) { throw new NotSupportedException(); }
        public bool IsReadOnly { get { throw new NotSupportedException(); } }
        public bool Remove(IClientResource item) { throw new NotSupportedException(); }
        /// <summary>
        /// foreach over this group throws, so it can only be read by index.
        /// </summary>
        public IEnumerator<IClientResource> GetEnumerator() { throw new NotSupportedException(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotSupportedException(); }
        #endregion

    }
}
