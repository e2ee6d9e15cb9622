using System.ComponentModel;
using System.Web.UI.Design;

namespace Syvevia.Web.UI.Design
{
    /// <summary>
    /// Provides a class that enhances design-time support with Visual Studio.
    /// </summary>
    public sealed class ClientResourceControlDesigner : ControlDesigner
    {
        private ClientResourceControl control;

        /// <summary>
        /// Initializes the designer.
        /// </summary>
        /// <param name="component">The component to associate with the designer.</param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            // parse the  control being used to the backing ClientResourceControl
            // object.
            this.control = (ClientResourceControl)component;
        }

        /// <summary>
        /// Gets the design-time HTML to assign to the <see cref="ClientResourceControl"/>.
        /// </summary>
        /// <returns>An empty string.</returns>
        public override string GetDesignTimeHtml()
        {
            // Returning an empty string means no markup is rendered for the control at design
            // time.
            return "";
        }
    }
}
