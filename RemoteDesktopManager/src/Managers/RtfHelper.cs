/*
 * Converts RTF note content to plain text by delegating to the kernel RTF service.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class RtfHelper
    {
        internal static string ToText(string secureNoteRtf)
        {
            return Kernel.RtfHelperService.ToText(secureNoteRtf);
        }
    }
}
