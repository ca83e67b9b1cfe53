/*
 * Shows and hides a splash screen through an external helper. ShowSplashScreen runs the helper
 * bundled under the content folder, waits for it to exit and keeps the process ID it prints.
 * HideSplashScreen kills that process and forgets the ID.
 */
using System.Diagnostics;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{
    public static class SplashScreenHelper
    {
        private static readonly string MacOsDir = Client.SystemHelper.GetContentFolder();
        private static string SplashDir => Path.Combine(MacOsDir, "Tools", ".resviewer");
        private static string SplashPath => Path.Combine(MacOsDir, "Tools", ".resviewer", "Splash.rdz");

        private static string ResViewerPath => Path.Combine(MacOsDir, "Tools", ".resviewer", "RDMResViewer");

        private static int? _resViewerPid;

        public static void ShowSplashScreen()
        {
            // A stored ID means a splash is already shown, so repeated calls start nothing.
            if (_resViewerPid != null)
                return;

            Process process = Process.Start(new ProcessStartInfo(ResViewerPath, $"\"{SplashDir}\" {Process.GetCurrentProcess().Id} -dr-topmost -dr-hide-off -dr-modeless") { RedirectStandardOutput = true, UseShellExecute = false });

            process.WaitForExit();
            var pid = process.StandardOutput.ReadLine();
            process.Dispose();

            // An unparsable output line leaves the ID null, so a later hide does nothing and a
            // later show may try again.
            if (int.TryParse(pid, out int result))
            {
                _resViewerPid = result;
            }
        }

        public static void HideSplashScreen()
        {
            if (_resViewerPid == null)
                return;

            Process process = Process.Start("kill", _resViewerPid.Value.ToString());
            process?.Dispose();

            _resViewerPid = null;
        }
    }
}
