/*
 * Renders the tags for a page's scripts and stylesheets. A non-visual control collects Script
 * entries declared as inner CSS and JavaScripts lists. At render time it hands their paths to a
 * ScriptManager, which merges them with the configured ones and produces the markup written to the
 * page.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Security.Permissions;
using System.ComponentModel;
using Syvevia.Script;

namespace Syvevia.Controls
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
    ToolboxData("<{0}:ScriptControl runat=server></{0}:ScriptControl>"),
    NonVisualControl,
    ParseChildren(true),
    PersistChildren(false)]
    public class ScriptControl : Control
    {
        /// <summary>
        /// The page parser fills these lists from inner elements because of ParseChildren(true) and
        /// InnerProperty persistence. The capacities are only initial sizes.
        /// </summary>
        private List<Script> _cssList = new List<Script>(2);
        private List<Script> _jsList = new List<Script>(6);
        private ScriptManager _scriptManager;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<Script> CSS => _cssList;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<Script> JavaScripts => _jsList;

        protected override void Render(HtmlTextWriter writer)
        {
            int jsCount = _jsList.Count;
            int cssCount = _cssList.Count;
            // A new manager is built on every render, so configured paths come first and the
            // control's paths follow in declaration order.
            _scriptManager = new ScriptManager(jsCount, cssCount);

            for (int i = 0; i < jsCount; i++)
            {
                _scriptManager.AddJavaScript(_jsList[i].Path);
            }

            for (int i = 0; i < cssCount; i++)
            {
                _scriptManager.AddCSS(_cssList[i].Path);
            }

            // Writes the whole tag block in one piece at the control's position in the page; the
            // control adds no markup of its own.
            writer.Write(_scriptManager.GenerateScriptTags());
        }
    }

    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
    ToolboxData("<{0}:Script runat=server />"),
    MergableProperty(false)]
    public class Script
    {
        private string _path = string.Empty;

        [NotifyParentProperty(true)]
        [Browsable(true)]
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
    }
}
