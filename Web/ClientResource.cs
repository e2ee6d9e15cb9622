using System;
using System.ComponentModel;
using System.Web.UI;

namespace Syvevia.Web{
	/// <summary>
	/// Represents a javascript or css file to be processed.
	/// </summary>
    [MergableProperty(false)]
    [ToolboxData("<{0}:ClientResource runat=server />")]
    public sealed class ClientResource :  IClientResource {
        /// <summary>
        /// Starts as an empty string, so Path is non-null until a caller assigns null.
        /// </summary>
        string _path = String.Empty;
        public ClientResource() { }

        [UrlProperty]
        [Browsable(true)]
        public string Path { get { return _path; } set { _path = value; } }
    }
}
