namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Starts and stops the local HTTP linker that the browser extensions call. This version's
    /// linker is not in the source (the core's HttpBrowserLinker is another version's and stays out
    /// of the build), so there is no linker to start: the browser extensions find no application,
    /// as when the linker is disabled in the options.
    /// </summary>
    public static class HttpBrowserLinkerManager
    {
        public static void Start()
        {
        }

        public static void Stop()
        {
        }
    }
}
