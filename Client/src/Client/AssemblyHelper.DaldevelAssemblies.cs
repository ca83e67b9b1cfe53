/*
 * Collects the assemblies loaded in the current app domain whose simple names appear in a fixed
 * list.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Client
{
    public static partial class AssemblyHelper
    {
        #region Class Methods

        public static Assembly[] GetDaldevelAssemblies()
        {
            // Matching uses the simple assembly name and is exact and case-sensitive, so an
            // assembly that is not loaded yet is left out of the result.
            return AppDomain.CurrentDomain.GetAssemblies().Where(assembly => DaldevelAssemblies.Contains(assembly.GetName().Name)).ToArray();
        }

        private static readonly string[] DaldevelAssemblies = {"Client", "Core", "Services", "RemoteDesktopManager" };

        #endregion
    }
}
