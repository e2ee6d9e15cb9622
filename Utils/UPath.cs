using System.Web;
using System.Resources;
using System;

namespace Syvevia.Utils
{
    /// <summary>
    /// 路径处理类
    /// </summary>
    public static class UPath
    {
        /// <summary>
        /// 解析标准路径为文件绝对路径
        /// </summary>
        /// <param name="path">标准路径</param>
        /// <returns>The full file path, or null where it lies outside the application folder.</returns>
        public static string ResolveFullFilePath(string path)
        {
            var root = HttpContext.Current.Request.PhysicalApplicationPath;
            // Substring(2) drops the leading "~/". GetFullPath resolves ".." before the prefix
            // check, so "~/../x" lands above the root and gives null.
            path = System.IO.Path.GetFullPath(root + path.Substring(2).Replace("/", "\\"));
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? path : null;
        }

        /// <summary>
        /// Resolves an application-relative path ("~/...") to an application-absolute URL.
        /// </summary>
        public static string ResolvePath(string path)
        {
            return VirtualPathUtility.ToAbsolute(path);
        }
    }
}
