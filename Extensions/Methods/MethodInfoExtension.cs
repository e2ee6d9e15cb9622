/*
 * Adds an IsVoid check that is true when a method returns void.
 */
using System.Reflection;

namespace Syvevia.Extensions.Methods {
    public static class MethodInfoExtension {
        public static bool IsVoid(this MethodInfo method) {
            return method.ReturnType == typeof(void);
        }
    }
}
