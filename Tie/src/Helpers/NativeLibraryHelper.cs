/*
 * Offers two static loading entry points, one by name alone and one by assembly, namespace and
 * name; NativeFreeVnc's static constructor calls the second.
 */
using System.Reflection;

namespace Tie.Helpers
{
    public static class NativeLibraryHelper
    {
        public static void LoadLibrary(string libName)
        {
        }

        public static void LoadEmbeddedLibrary(Assembly assembly, string @namespace, string libName)
        {
        }
    }
}
