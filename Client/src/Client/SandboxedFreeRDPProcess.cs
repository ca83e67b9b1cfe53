/*
 * Works out where the headless FreeRDP helper executable lives and gives the base external-process
 * class that path and a proxy object this class owns.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Foundation;

namespace Client
{
    internal class SandboxedFreeRDPProcess : BaseExternalProcess
    {
        private static readonly string ExecutableName = "MacFreeRDP-headless.app/Contents/MacOS/MacFreeRDP-headless";

        private readonly string executablePath;
        private readonly SandboxedFreeRDPProxy freeRdpProxy = new SandboxedFreeRDPProxy();

        public SandboxedFreeRDPProcess()
        {
            // A non-empty override directory replaces the bundle's Contents/Frameworks folder. The
            // same relative executable name is appended in either case.
            var appPath = OptionService.RDPApplicationPathOverride;
            if (!string.IsNullOrEmpty(appPath))
            {
                executablePath = System.IO.Path.Combine(appPath, ExecutableName);
            }
            else
            {
                executablePath = System.IO.Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Frameworks", ExecutableName);
            }
        }

        /// <summary>
        /// Returns the same instance that ServerProxy hands to the base class, so callers and the
        /// base class share one proxy.
        /// </summary>
        internal SandboxedFreeRDPProxy Proxy => freeRdpProxy;

        protected override string ExecutablePath => executablePath;

        protected override BaseProxy ServerProxy => freeRdpProxy;
    }
}
