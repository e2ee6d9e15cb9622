using System.Configuration;

namespace Syvevia.Configuration {
    /// <summary>
    /// Base class of the Syvevia configuration sections.
    /// </summary>
    public abstract class BaseSection : ConfigurationSection {
    }
}
