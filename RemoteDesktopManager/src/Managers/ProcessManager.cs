using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Starts external programs, files and URLs for the managers and add-ons.
    /// </summary>
    public static class ProcessManager
    {
        /// <summary>
        /// Starts fileName with its arguments; with includeShellExecute a document or URL opens in
        /// its default application. waitForExit waits for the end of the process, up to timeout
        /// milliseconds when timeout is positive. With exit, a failure to start is logged and null
        /// returned instead of thrown.
        /// </summary>
        public static Process Start(string fileName, string arguments = "", bool includeShellExecute = false, bool waitForExit = false, int timeout = 0, bool exit = false)
        {
            try
            {
                var process = Process.Start(new ProcessStartInfo(fileName, arguments ?? string.Empty) { UseShellExecute = includeShellExecute });

                if (waitForExit && process != null)
                {
                    if (timeout > 0)
                        process.WaitForExit(timeout);
                    else
                        process.WaitForExit();
                }

                return process;
            }
            catch (Exception e) when (exit)
            {
                LogManager.LogDebug(e);
                return null;
            }
        }
    }
}
