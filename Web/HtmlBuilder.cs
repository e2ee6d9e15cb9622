using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Syvevia.Web
{
    /// <summary>
    /// Provides a facility that composes HTML 'link' and 'script' fragments.
    /// </summary>
    /// <remarks>The <see cref="TagBuilder"/> maybe used to create other HTML fragments.</remarks>
    public class HtmlBuilder : TagBuilder
    {
        /// <summary>
        /// Default constructor for empty implementation.
        /// </summary>
        public HtmlBuilder()
        {
        }

        /// <summary>
        /// The method that will be used for adding attributes to you JavaScript
        /// links.
        /// </summary>
        /// <param Name="src">The javascript source.</param>
        /// <returns>A self closing html script tag</returns>
        public string Script(string src)
        {
            var attributes = GetScriptAttributes(src);

            // A script element is not self-closing in HTML, so the normal tag form is used even
            // with empty content.
            return Render("script", attributes, TagType.Normal, "");
        }

        /// <summary>
        /// Populates the <see cref="StringBuilder"/> instance passed in with attributes about the javascript.
        /// </summary>
        /// <param name="src">The javascript source.</param>
        /// <param name="sb">The string builder instance to create script element on.</param>
        public void Script(string src, StringBuilder sb)
        {
            var attributes = GetScriptAttributes(src);

            Populate("script", attributes, TagType.Normal, sb, "");
        }

        /// <summary>
        /// Composes a 'script' html element from <see cref="IClientResource">IClientResources</see>.
        /// </summary>
        /// <param name="resx">A list of client resources.</param>
        /// <param name="sb">The string builder instance to create script element on.</param>
        internal void Script(IList<IClientResource> resx, StringBuilder sb)
        {
            // Only the type is set here; the src is appended by hand below because its value is
            // built from several resources.
            var attributes = new Dictionary<string, string>(1)
            {
                { "type", "text/javascript" }
            };

            PopulateWithBeginTag(sb, "script");
            PopulateWithAttributes(sb, attributes);

            sb.Append("src=\"");
            sb.Append("res.axd");
            // The handler checks only the first letter, so "js" selects JavaScript; the full URL
            // reads like "res.axd?t=js&p=a.js&p=b.js".
            sb.Append("?t=js");

            for (int i = 0; i < resx.Count; i++)
            {
                // Resources are listed in order, and the handler concatenates the files in that
                // same order.
                var resource = resx[i];

                sb.Append("&p=");
                sb.Append(resource.Path);
            }

            sb.Append("\"");

            PopulateWithEndTag(sb, "script", TagType.Normal, "");
        }

        private IDictionary<string, string> GetScriptAttributes(string src)
        {
            var dict = new Dictionary<string, string>(2)
                {
                    { "src", src },
                    { "type", "text/javascript" }
                };

            return dict;
        }

        /// <summary>
        /// Populates the <see cref="StringBuilder"/> instance passed in with attributes about the HTML link.
        /// </summary>
        /// <param name="href">The CSS file source.</param>
        /// <param name="sb">The string builder instance to create script element on.</param>
        public void Link(string href, StringBuilder sb)
        {
            var attributes = GetLinkAttributes(href);

            Populate("link", attributes, TagType.SelfClosing, sb, "");
        }

        /// <summary>
        /// Composes a 'link' html element from <see cref="IClientResource">IClientResources</see>.
        /// </summary>
        /// <param name="resx">A list of client resouces.</param>
        /// <param name="sb">The string builder instance to create script element on.</param>
        internal void Link(IList<IClientResource> resx, StringBuilder sb)
        {
            var attributes = new Dictionary<string, string>(2)
            {
                { "rel", "stylesheet" },
                { "type", "text/css" },
            };

            PopulateWithBeginTag(sb, "link");
            PopulateWithAttributes(sb, attributes);

            sb.Append("href=\"");
            sb.Append("res.axd");
            // "css" does not begin with 'j', so the handler serves CSS.
            sb.Append("?t=css");

            for (int i = 0; i < resx.Count; i++)
            {
                var resource = resx[i];

                sb.Append("&p=");
                sb.Append(resource.Path);
            }

            sb.Append("\"");
            
            // A link element has no content, so it is written self-closing.
            PopulateWithEndTag(sb, "link", TagType.SelfClosing, "");
        }

        private IDictionary<string, string> GetLinkAttributes(string href)
        {
            var dict = new Dictionary<string, string>(3)
                {
                    { "rel", "stylesheet" },
                    { "type", "text/css" },
                    { "href", href }
                };

            return dict;
        }
    }
}
