/*
 * Design-time support for ClientResourceControl: it keeps a typed reference to the control and
 * returns empty markup, so nothing visual is drawn for it.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using Syvevia.Controls;

namespace Syvevia.Designers
{
    public sealed class ClientResourceControlDesigner : ControlDesigner
    {
        ClientResourceControl control;

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            control = (ClientResourceControl)component;
        }

        public override string GetDesignTimeHtml()
        {
            return "";
        }
    }
}
