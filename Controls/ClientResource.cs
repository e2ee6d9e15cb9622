/*
 * Holds one client resource path, empty by default, as an item of ClientResourceControl's CSS or
 * JavaScripts list; its attributes make Path browsable in the designer and have edits to it notify
 * the parent property.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Security.Permissions;
using System.Web.UI.WebControls;

namespace Syvevia.Controls
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [ToolboxData("<{0}:ClientResource runat=server />")]
    [MergableProperty(false)]
    public sealed class ClientResource
    {
        private string _path = string.Empty;

        [Browsable(true)]
        [NotifyParentProperty(true)]
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }
    }
}
