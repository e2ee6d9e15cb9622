/*
 * Renders link and script tags for client resources declared as inner CSS and JavaScripts lists in
 * page markup. At render time it builds a ClientResourceManager, which first takes the configured
 * resources and, when enabled, a page script named by the js query value. The declared paths are
 * then appended in list order, and the manager's tag string is written out.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Syvevia.Components;
using Syvevia.Designers;

namespace Syvevia.Controls
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [NonVisualControl]
    [Designer(typeof(ClientResourceControlDesigner))]
    [ToolboxData("<{0}:ClientResourceControl runat=server></{0}:ClientResourceControl>")]
    [PersistChildren(false)]
    [ParseChildren(true)]
    public sealed class ClientResourceControl : Control
    {
        List<ClientResource> _cssList = new List<ClientResource>(2);
        List<ClientResource> _jsList = new List<ClientResource>(3);

        ClientResourceManager _resourceManager;
        
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<ClientResource> CSS
        {
            get
            {
                return _cssList;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<ClientResource> JavaScripts
        {
            get
            {
                return _jsList;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            int jsCount = _jsList.Count;
            int cssCount = _cssList.Count;

            // The declared counts size the manager's lists. A new manager per render keeps tags
            // from earlier renders out of the output.
            _resourceManager = new ClientResourceManager(jsCount, cssCount);
            
            for (int i = 0; i < jsCount; i++)
            {
                _resourceManager.AddJavaScript(_jsList[i].Path);
            }

            for (int i = 0; i < cssCount; i++)
            {
                _resourceManager.AddCSS(_cssList[i].Path);
            }

            writer.Write(_resourceManager.GenerateTags());
            
            // Pushes the written tags through to the underlying output at once.
            writer.Flush();
        }
    }
}
