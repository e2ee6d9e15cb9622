/*
 * Supplies the parameterless constructor that CreateNewElement uses to build each res element.
 */
using System.Configuration;

#pragma warning disable 1591

namespace Syvevia.Web.Configuration {
    public sealed partial class ClientResource {
        public ClientResource() { }
    }
}
