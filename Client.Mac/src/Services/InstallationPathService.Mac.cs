using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The installation path service's macOS piece: applications found by the workspace.
    /// </summary>
    public partial class InstallationPathService
    {
        /// <summary>
        /// An application by name ("Script Editor.app", "WaykClient") or by the URL scheme it opens ("scheme://...").
        /// </summary>
        public string GetFullPathForApplication(string applicationName)
        {
            if (string.IsNullOrEmpty(applicationName))
            {
                return null;
            }

            var workspace = NSWorkspace.SharedWorkspace;
            return applicationName.Contains("://")
                ? workspace.UrlForApplication(new NSUrl(applicationName))?.Path
                : workspace.FullPathForApplication(applicationName);
        }
    }
}
