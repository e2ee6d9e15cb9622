/*
 * Builds the HTML tags that load script and stylesheet groups for a page. GetHtml first reloads
 * the client-res configuration section and the group counts. It then writes script tags for the
 * configured groups, then for the groups passed in, then an optional page script named in the js
 * query string, and finally stylesheet links in the same configured-then-passed order. The counts
 * and lists set by SetVariables are fields that the populate methods read afterwards, so
 * SetVariables must run first in each GetHtml call.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using Syvevia.Utils;
using Syvevia.Web.Configuration;

namespace Syvevia.Web{
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public sealed class ClientResourceManager  {
        /// <summary>
        /// Snapshot of the configuration section and its group lists, refreshed on every GetHtml
        /// call.
        /// </summary>
        private ClientResourceSection _section;
        private ClientResourceGroupCollection _jsGroupListInConfig;
        private ClientResourceGroupCollection _cssGroupListInConfig;
        private int _jsGroupCountInConfig;
        private int _cssGroupCountInConfig;

        private List<ClientResourceGroup> _jsGroupList;
        private List<ClientResourceGroup> _cssGroupList;

        private int _jsGroupCount;
        private int _cssGroupCount;

        public List<ClientResourceGroup> JavaScriptGroup { get { return _jsGroupList; } }

        public List<ClientResourceGroup> CssGroup { get { return _cssGroupList; } }

        private HtmlBuilder _html = new HtmlBuilder();

        /// <summary>
        /// The lists are kept by reference, so groups added to them before GetHtml are still
        /// emitted.
        /// </summary>
        public ClientResourceManager(List<ClientResourceGroup> jsGroupList, List<ClientResourceGroup> cssGroupList) {
            _cssGroupList = cssGroupList;
            _jsGroupList = jsGroupList;
        }

        /// <summary>
        /// Empty lists, so only the configured groups are emitted.
        /// </summary>
        public ClientResourceManager() {
            _jsGroupList = new List<ClientResourceGroup>(1);
            _cssGroupList = new List<ClientResourceGroup>(1);
        }

        public string GetHtml() {
            SetVariables();
            // Capacity guess of 100 characters per group: for example, 2 configured script groups
            // and 1 configured style group give 300.
            var sb = new StringBuilder(100 * (_jsGroupCountInConfig + _cssGroupCountInConfig + _jsGroupCount + _cssGroupCount));
            PopulateWithJavaScript(sb);

            var context = HttpContext.Current;
            // The js query value is URL-encoded after "~/" in the res.axd link, so ?js=a/b.js
            // becomes p=~/a%2fb.js; this tag comes after all script groups and before any
            // stylesheet.
            var pageScript = context.Request.QueryString["js"];
            if(pageScript != null) {
                _html.Script("res.axd?t=js&p=~/" + HttpUtility.UrlEncode(pageScript), sb);
            }

            PopulateWithCss(sb);
            return sb.ToString();
        }

        void SetVariables() {
             // The client-res section must be present, because GetSection with an as cast gives
             // null and the reads below would then throw.
             _section = SyveviaWebSectionGroup.ClientResource;
            // js
            _jsGroupListInConfig = _section.JavaScript;

            // css
            _cssGroupListInConfig = _section.Css;

            _jsGroupCountInConfig = _jsGroupListInConfig.Count;
            _cssGroupCountInConfig = _cssGroupListInConfig.Count;

            _jsGroupCount = _jsGroupList.Count;
            _cssGroupCount = _cssGroupList.Count;
        }

        /// <summary>
        /// Both group types implement IList&lt;IClientResource&gt;, so configured and markup groups
        /// share this overload; it touches only Count and the indexer, the members those groups
        /// support.
        /// </summary>
        void PopulateWithJavaScript(IList<IClientResource> resx, StringBuilder sb) {
            int count = resx.Count;
            for(int i = 0; i < count; i++) {
                _html.Script(UPath.ResolvePath(resx[i].Path),sb);
            }
        }

        void PopulateWithCss(IList<IClientResource> resx, StringBuilder sb) {
            int count = resx.Count;
            for(int i = 0; i < count; i++) {
                _html.Link(UPath.ResolvePath(resx[i].Path),sb);
            }
        }

        void PopulateWithJavaScript(StringBuilder sb) {
            for (int i = 0; i < _jsGroupCountInConfig; i++) {
                var coll = _jsGroupListInConfig[i];
                // Processed groups go to HtmlBuilder as one unit, and unprocessed groups are
                // expanded into one script tag per path.
                if(coll.EnableProcessing)
                    _html.Script(coll, sb);
                else
                    PopulateWithJavaScript(coll, sb);
            }

            for(int i = 0; i < _jsGroupCount; i++) {
                var coll = _jsGroupList[i];
                if(coll.EnableProcessing)
                    _html.Script(coll,sb);
                else
                    PopulateWithJavaScript(coll,sb);
            }
        }

        void PopulateWithCss(StringBuilder sb) {
            for (int i = 0; i < _cssGroupCountInConfig; i++) {
                var coll = _cssGroupListInConfig[i];
                if(coll.EnableProcessing)
                    _html.Link(coll,sb);
                else
                    PopulateWithCss(coll,sb);
            }

            for(int i = 0; i < _cssGroupCount; i++) {
                var coll = _cssGroupList[i];
                if(coll.EnableProcessing)
                    _html.Link(coll,sb);
                else
                    PopulateWithCss(coll,sb);
            }
        }
    }
}
