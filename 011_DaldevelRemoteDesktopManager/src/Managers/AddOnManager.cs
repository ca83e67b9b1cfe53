using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Facade over AddOnService.
    /// </summary>
    internal static class AddOnManager
    {
        public static string AddOnName(string addOnID)
        {
            return AddOnService.AddOnName(addOnID);
        }
    }
}
