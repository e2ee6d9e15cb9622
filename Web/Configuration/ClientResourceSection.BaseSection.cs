using System.Configuration;
using Syvevia.Configuration;

#pragma warning disable 1591

namespace Syvevia.Web.Configuration {
    /// <summary>
    /// Syvevia Client Resource Section Configuration
    /// </summary>
    public sealed partial class ClientResourceSection : BaseSection{
    }
}
