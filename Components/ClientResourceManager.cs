using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Syvevia.Settings;

namespace Syvevia.Components
{
    /// <summary>
    /// Builds the &lt;link&gt; and &lt;script&gt; tags for the configured resources, then for those
    /// added per page. CSS tags are always written before script tags.
    /// </summary>
    public sealed class ClientResourceManager
    {
        private List<string> _jsList;
        private List<string> _cssList;
        private bool _combineJavaScripts;
        private bool _combineCSS;
        private JavaScriptCollection _jsConfig;
        private int _jsConfigCount;
        private CSSCollection _cssConfig;
        private int _cssConfigCount;
        private ClientResourceSection _setting = ClientResourceSection.Setting;

        public ClientResourceManager(int jsCount, int cssCount)
        {
            _jsConfig = _setting.JavaScripts;
            _jsConfigCount = _jsConfig.Count;

            _cssConfig = _setting.CSS;
            _cssConfigCount = _cssConfig.Count;

            _combineJavaScripts = _jsConfig.CombineScripts;
            _combineCSS = _cssConfig.Combine;

            // These overrides discard the configured values, so combining is always off. The
            // res.axd branches in the Populate methods never run, and every configured path goes
            // into the lists below.
            _combineJavaScripts = false;
            _combineCSS = false;

            _cssList = new List<string>(cssCount + _cssConfigCount);
            // The extra slot is for the page script taken from the query string.
            _jsList = new List<string>(jsCount + _jsConfigCount + 1);

            string path = string.Empty;
            if (!_combineJavaScripts)
            {
                for (int i = 0; i < _jsConfigCount; i++)
                {
                    path = _jsConfig[i].Path;
                    _jsList.Add(path);
                }
            }

            if (!_combineCSS)
            {
                for (int i = 0; i < _cssConfigCount; i++)
                {
                    path = _cssConfig[i].Path;
                    _cssList.Add(path);
                }
            }

            // The "js" query value is lower-cased and attribute-encoded. The leading "~" makes
            // ResolvePath(path, "js") resolve it against the application root. For example,
            // "?js=Scripts/Page.js" adds "~scripts/page.js".
            if (_jsConfig.LoadPageScript)
            {
                path = HttpContext.Current.Request.QueryString["js"];

                if (path != null)
                {
                    path = HttpUtility.HtmlAttributeEncode(path.ToLower()).Insert(0, "~");
                    _jsList.Add(path);
                }
            }
        }

        public void AddJavaScript(string path)
        {
            _jsList.Add(path);
        }

        public void AddCSS(string path)
        {
            _cssList.Add(path);
        }

        public string GenerateTags()
        {
            int jsCount = _jsList.Count;
            int cssCount = _cssList.Count;

            // The capacity guesses about 110 characters per tag.
            StringBuilder sb = new StringBuilder(110 * (jsCount + cssCount));

            if (cssCount > 0)
                PopulateWithCSSTags(sb, cssCount);

            if (jsCount > 0)
                PopulateWithJavaScriptTags(sb, jsCount);

            return sb.ToString();
        }

        /// <summary>
        /// Writes one tag per CSS path, in list order, after any combined res.axd tag.
        /// </summary>
        private void PopulateWithCSSTags(StringBuilder sb, int cssCount)
        {
            string path;
            // the configured CSSes could be combined and served with
            // "res.axd" handler
            if (_combineCSS && _cssConfigCount > 0)
            {
                StringBuilder nsb = new StringBuilder(110 * _cssConfigCount);
                CSSCollection cRes = _setting.CSS;

                // indicate the first part of the href path, which will be served
                // from "res.axd"
                sb.Append("<link href=\"res.axd?t=css&c=t");
                for (int i = 0; i < _cssConfigCount; i++)
                {
                    path = cRes[i].Path;
                    // Only "~" paths can join the combined href. Any other path gets its own tag.
                    if (path[0] == '~')
                    {
                        // "isDynamic" tells whether this css gets its own tag
                        // instead of being served from res.axd
                        if (!cRes[i].IsDynamic)
                        {
                            sb.Append("&p=");
                            sb.Append(path);
                        }
                        else
                        {
                            // if "isDynamic" is true, then wait until the end
                            // of the set, because is is not recommended to set
                            // <script> or <link> tags into the middle of the
                            // source code
                            nsb.AppendLine("<link href=\"" +
                                ResolvePath(path) +
                                "\" rel=\"stylesheet\" type=\"text/css\"/>");
                        }
                    }
                    else
                    {
                        // save this href to the stringbuilder for the latter,
                        // we cannot insert them into the middle, as the
                        // combined href is already opened
                        nsb.AppendLine("<link href=\"" +
                            path +
                            "\" rel=\"stylesheet\" type=\"text/css\"/>");
                    }
                }

                sb.AppendLine("\" rel=\"stylesheet\" type=\"text/css\"/>");

                // need to insert all the loaded css tags into
                // the begining of the combined <link> tag
                sb.Insert(0, nsb.ToString());
            }

            for (int i = 0; i < cssCount; i++)
            {
                // resolves a path against the application root
                path = ResolvePath(_cssList[i], "css");
                sb.AppendLine("<link href=\"" +
                    path +
                    "\" rel=\"stylesheet\" type=\"text/css\"/>");
            }
        }

        /// <summary>
        /// Mirrors PopulateWithCSSTags. sb already holds the CSS tags when this runs.
        /// </summary>
        private void PopulateWithJavaScriptTags(StringBuilder sb, int jsCount)
        {
            string path;
            
            // the configured javascripts could be combined and served with
            // "res.axd" handler
            if (_combineJavaScripts && _jsConfigCount > 0)
            {
                StringBuilder nsb = new StringBuilder(110 * _jsConfigCount);
                JavaScriptCollection jRes = _setting.JavaScripts;

                // indicate the first part of the src path, which will be served
                // from "res.axd"
                sb.Append("<script src=\"res.axd?t=js&c=t");
                for (int i = 0; i < _jsConfigCount; i++)
                {
                    path = jRes[i].Path;
                    if (path[0] == '~')
                    {
                        // "isDynamic" tells whether this javascript gets its
                        // own tag instead of being served from res.axd
                        if (!jRes[i].IsDynamic)
                        {
                            sb.Append("&p=");
                            sb.Append(path);
                        }
                        else
                        {
                            // if "isDynamic" is true, then wait until the end
                            // of the set, because is is not recommended to set
                            // <script> or <link> tags into the middle of the
                            // source code
                            nsb.AppendLine("<script src=\"" +
                                ResolvePath(path) +
                                "\" type=\"text/javascript\"></script>");
                        }
                    }
                    else
                    {
                        // save this src to the stringbuilder for the latter,
                        // we cannot insert them into the middle, as the
                        // combined src is already opened
                        nsb.AppendLine("<script src=\"" +
                            path +
                            "\" type=\"text/javascript\"></script>");
                    }
                }

                sb.AppendLine("\" type=\"text/javascript\"></script>");

                // need to insert all the loaded javascript tags into
                // the begining of the combined <script> tag
                sb.Insert(0, nsb.ToString());
            }

            for (int i = 0; i < jsCount; i++)
            {
                // resolves a path against the application root
                path = ResolvePath(_jsList[i], "js");
                sb.AppendLine("<script src=\"" +
                    path +
                    "\" type=\"text/javascript\"></script>");
            }
        }

        private string ResolvePath(string path)
        {
            return VirtualPathUtility.ToAbsolute(path);
        }

        /// <summary>
        /// Paths without a leading "~" are returned unchanged. type does not affect the result.
        /// </summary>
        private string ResolvePath(string path, string type)
        {
            if (path[0] == '~')
                return VirtualPathUtility.ToAbsolute(path);
            else
                return path;
        }
    }
}
