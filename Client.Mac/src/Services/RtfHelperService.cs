using Client;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The RTF service Kernel hands out: the plain text of RTF (a description, a secure note), as AppKit reads it
    /// (RtfStringExtensions). It calls RtfHelper nowhere (RtfHelper hands on to it).
    /// </summary>
    public class RtfHelperService : IRtfHelperService
    {
        public string ServiceName => "RtfHelperService";

        public string ToText(string rtf)
        {
            using var text = rtf.ToNSAttributedString();
            return text.Value;
        }
    }
}
