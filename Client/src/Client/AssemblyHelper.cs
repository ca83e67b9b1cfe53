/*
 * Looks up the loaded assembly named "Client" once and caches it in a static field for later
 * reads.
 */
using System.Linq;
using System.Reflection;

namespace Client
{
  public static partial class AssemblyHelper
  {
    private const string CLIENT_ASSEMBLY_NAME = "Client";
    private static Assembly clientAssembly;

    public static Assembly ClientAssembly
    {
      get
      {
        if (clientAssembly == null)
        {
          // First throws if no loaded assembly has that name; the field then stays null and the
          // next read scans the app domain again.
          clientAssembly = System.AppDomain.CurrentDomain.GetAssemblies()
                                .First(assembly => assembly.GetName().Name == CLIENT_ASSEMBLY_NAME);
        }

        return clientAssembly;
      }
    }
  }
}
