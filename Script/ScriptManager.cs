/*
 * Builds the HTML tags that load a page's scripts and stylesheets. The constructor seeds its
 * queues from ScriptSetting, and callers then add more paths with AddJavaScript and AddCSS.
 * GenerateScriptTags turns the queues into markup whose script URLs point at js.axd. When scripts
 * are combined, the configured scripts go out as one js.axd request and only the queued paths get
 * their own tags.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using Syvevia.Settings;

namespace Syvevia.Script
{
    public class ScriptManager
    {
        private List<string> _jsList;
        private List<string> _cssList;
        private Page _page;

        private bool _combineJavaScripts;

        private JavaScriptCollection _jsConfig;
        private int _jsConfigCount;

        private CSSCollection _cssConfig;
        private int _cssConfigCount;

        private ScriptSetting _scriptSetting = ScriptSetting.Setting;

        public ScriptManager(int jsCount, int cssCount)
        {
            _page = HttpContext.Current.Handler as Page;

            _jsConfig = _scriptSetting.JavaScripts;
            _jsConfigCount = _jsConfig.Count;

            _cssConfig = _scriptSetting.CSS;
            _cssConfigCount = _cssConfig.Count;

            _combineJavaScripts = _jsConfig.CombineScripts;

            _cssList = new List<string>(cssCount + _cssConfigCount);
            // The extra slot leaves room for the page script added below.
            _jsList = new List<string>(jsCount + _jsConfigCount + 1);

            string scriptPath = string.Empty;

            //不合并则把配置文件中的js添加到脚本队列
            if (!_combineJavaScripts)
            {
                // When combining, configured scripts stay out of the queue because
                // GenerateScriptTags lists them in the single combined tag.
                for (int i = 0; i < _jsConfigCount; i++)
                {
                    scriptPath = _jsConfig[i].Path;
                    _jsList.Add(scriptPath);
                }
            }

            for (int i = 0; i < _cssConfigCount; i++)
            {
                scriptPath = GenerateCSSUrl(_cssConfig[i].Path);
                _cssList.Add(scriptPath);
            }

            if (_jsConfig.LoadPageScript)
            {
                scriptPath = HttpContext.Current.Request.QueryString["js"];
                if (scriptPath != null)
                {
                    // The value is lowercased, URL-encoded and prefixed with ~. For example,
                    // /Pages/Home.js becomes ~%2fpages%2fhome.js, which the handler receives
                    // decoded as ~/pages/home.js.
                    scriptPath = HttpUtility.UrlEncode(scriptPath.ToLower()).Insert(0, "~");
                    _jsList.Add(scriptPath);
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

        /// <summary>
        /// 根据队列生成script标记
        /// </summary>
        /// <returns></returns>
        public string GenerateScriptTags()
        {
            int jsCount = _jsList.Count;
            int cssCount = _cssList.Count;

            // The capacity assumes about 140 characters per tag.
            var sb = new StringBuilder(140 * (jsCount + cssCount));
            string path = string.Empty;

            //合并javascript则启用新的js.axd机制
            if (_combineJavaScripts)
            {
                // Each configured path becomes a repeated p key, e.g. c=t&p=~/a.js&p=~/b.js&,
                // which the handler reads back as one comma-joined p value.
                sb.Append("<script src=\"js.axd?c=t&");
                for (int i = 0; i < _jsConfigCount; i++)
                {
                    path = _scriptSetting.JavaScripts[i].Path;
                    sb.Append("p=");
                    sb.Append(path);
                    sb.Append("&");
                }
                sb.AppendLine("\" type=\"text/javascript\"></script>");
            }

            for (int i = 0; i < jsCount; i++)
            {
                path = GenerateJavaScriptUrl(_jsList[i]);
                sb.AppendLine("<script src=\"" + path + "\" type=\"text/javascript\"></script>");
            }

            for (int i = 0; i < cssCount; i++)
            {
                path = GenerateCSSUrl(_cssList[i]);
                sb.AppendLine("<link href=\"" + path + "\" rel=\"stylesheet\" type=\"text/css\"/>");
            }

            return sb.ToString();
        }
        
        private string GenerateJavaScriptUrl(string path)
        {
            return "js.axd?p=" + path;
        }

        private string GenerateCSSUrl(string path)
        {
            return VirtualPathUtility.ToAbsolute(path);
        }
    }
}
