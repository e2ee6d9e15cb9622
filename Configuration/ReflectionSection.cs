namespace Syvevia.Configuration {
    /// <summary>
    /// The syvevia.web/reflection section; it holds no settings.
    /// </summary>
    public sealed class ReflectionSection : BaseSection {
    }
}
