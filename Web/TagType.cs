/*
 * Distinguishes tags written with a closing tag from self-closing ones.
 */
namespace Syvevia.Web {
    public enum TagType {
        Normal = 1,
        SelfClosing = 2,
    }
}
