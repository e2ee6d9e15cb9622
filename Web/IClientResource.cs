/*
 * Common view of a script or stylesheet entry: its path only.
 */
namespace Syvevia.Web {
    public interface IClientResource {
        string Path { get; set; }
    }
}
