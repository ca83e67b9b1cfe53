using System;
using System.Security.Cryptography.X509Certificates;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Facade exposing ApplicationService state and lifecycle calls; the event accessors forward
    /// subscriptions so handlers are stored on the service.
    /// </summary>
    internal static class ApplicationManager
    {
        internal static event EventHandler ApplicationClosing
        {
            add => ApplicationService.ApplicationClosing += value;
            remove => ApplicationService.ApplicationClosing -= value;
        }

        internal static string ApplicationName => ApplicationService.ApplicationName;
        internal static IApplicationDescriptor Descriptor => ApplicationService.Descriptor;
        internal static bool DesignMode => ApplicationService.DesignMode;
        internal static bool Is64Bit => ApplicationService.Is64Bit;
        internal static bool IsBRAROVANConsole => ApplicationService.IsBRAROVANConsole;
        internal static bool IsExiting => ApplicationService.IsExiting;
        /// <summary>Set when the front end starts closing, so that waits still running end early.</summary>
        internal static bool IsClosing { get; set; }
        internal static bool IsLauncher => ApplicationService.IsLauncher;
        internal static bool IsMac => ApplicationService.IsMac;
        internal static bool IsRemoteDesktopManager => ApplicationService.IsRemoteDesktopManager;
        internal static string Version => ApplicationService.Version;

        /// <summary>
        /// Whether this program may drive other applications' windows (macOS's accessibility access); null where the
        /// system has no such check.
        /// </summary>
        internal static bool? CheckAssistiveAccessEnabled()
        {
            try
            {
                return AXIsProcessTrusted();
            }
            catch (Exception e) when (e is DllNotFoundException or EntryPointNotFoundException)
            {
                return null;
            }
        }

        [System.Runtime.InteropServices.DllImport("/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices")]
        private static extern bool AXIsProcessTrusted();

        /// <summary>
        /// Option values read once at launch; a later change of the option takes effect only after
        /// a restart, and the preferences compare against these to say so.
        /// </summary>
        internal static int InitialHttpBrowserLinkerPort { get; set; }

        internal static bool InitialSupportsAutomaticGraphicsSwitching { get; set; }

        internal static void DoEvents()
        {
            ApplicationService.DoEvents();
        }

        internal static void Exit()
        {
            ApplicationService.Exit();
        }

        /// <summary>
        /// The defaults exit the application and save both opened connections and options unless
        /// the caller opts out.
        /// </summary>
        internal static bool ForceExit(bool doExit = true, bool unattended = false, bool saveOpenedConnections = true, bool saveOptions = true)
        {
            return ApplicationService.ForceExit(doExit, unattended, saveOpenedConnections, saveOptions);
        }
        
        internal static bool ShowCertificatePrompt(X509Certificate2 cert, X509Chain chain)
        {
            return ApplicationService.ShowCertificatePrompt(cert, chain);
        }

        internal static bool ValidateCertificate(X509Certificate certificate, X509Chain chain, bool prompt = true)
        {
            return ApplicationService.ValidateCertificate(certificate, chain, prompt);
        }
    }
}
