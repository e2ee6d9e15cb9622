/*
 * Non-visual page control whose Css and JavaScript inner properties collect resource groups
 * declared in markup. At render time it hands both lists to a new ClientResourceManager, which
 * combines them with the configured groups. It then writes the resulting tags straight into the
 * page, and the writer is flushed even when building the HTML throws.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Security.Permissions;
using System.Collections.Generic;
using System.ComponentModel;
using Syvevia.Web.UI.Design;

namespace Syvevia.Web.UI {
	/// <summary>
	/// Processes JavaScript and css files
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
	 AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal), ToolboxData(
			 "<{0}:ClientResourceControl runat=server></{0}:ClientResourceControl>"), Designer(typeof (ClientResourceControlDesigner)),
	 ParseChildren(true), PersistChildren(false), NonVisualControl]
	public sealed class ClientResourceControl : Control {
		readonly List<ClientResourceGroup> _cssGroups = new List<ClientResourceGroup>(1);
		readonly List<ClientResourceGroup> _jsGroups = new List<ClientResourceGroup>(1);

        [PersistenceModeAttribute(PersistenceMode.InnerProperty)]
        public List<ClientResourceGroup> Css { get { return _cssGroups; } }
        [PersistenceModeAttribute(PersistenceMode.InnerProperty)]
        public List<ClientResourceGroup> JavaScript { get { return _jsGroups; } }

        protected override void Render(HtmlTextWriter writer)
        {
            // The lists are passed by reference, so the manager reads exactly the groups the
            // parser added.
            var manager = new ClientResourceManager(_jsGroups, _cssGroups);
            try {
                writer.Write(manager.GetHtml());
            } finally {
                writer.Flush();
            }
        }
    }
}
