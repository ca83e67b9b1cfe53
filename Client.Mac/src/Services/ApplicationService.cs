using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The application service Kernel hands out: the running application (its descriptor, the process, the
    /// system's sleep), its end, certificate trust, and the two launch phases AppDelegate runs once the client
    /// has registered the services (BaseMacClient). The licence check stays where it is: the main window runs
    /// it when it appears (MainFormManager.CheckRegistration).
    /// </summary>
    public partial class ApplicationService : IApplicationService
    {
        private readonly IApplicationDescriptor descriptor = new global::RemoteDesktopManager.RemoteDesktopManagerDescriptor();

        private readonly DateTime startTime = Process.GetCurrentProcess().StartTime;

        public event EventHandler ApplicationClosing;

        public string ServiceName => "ApplicationService";

        public string ApplicationName => Descriptor.ApplicationName;

        /// <summary>
        /// This build keeps no installation identifier.
        /// </summary>
        public string ApplicationInstallUniqueID => string.Empty;

        /// <summary>
        /// The started client's descriptor; the same application's descriptor before the client is pushed.
        /// </summary>
        public IApplicationDescriptor Descriptor => Daldevel.RemoteDesktopManager.Services.Application.Client?.ApplicationDescriptor ?? descriptor;

        public bool DesignMode => false;

        public bool Is64Bit => Environment.Is64BitProcess;

        public bool IsAppImage => Environment.GetEnvironmentVariable("APPIMAGE") != null;

        public bool IsBRAROVANConsole => Descriptor.ApplicationType == ApplicationType.BRAROVANConsole;

        public bool IsExiting { get; private set; }

        public bool IsFlatpak => Environment.GetEnvironmentVariable("FLATPAK_ID") != null;

        public bool IsInternetConnected => Kernel.SystemService.IsInternetConnected;

        public bool IsLauncher => false;

        public bool IsMac => Descriptor.ClientPlatform == ApplicationPlatform.Mac;

        public bool IsProfileEnabled => OptionManager.Options.ProfilerLevel != 0;

        public bool IsRemoteDesktopManager => Descriptor.ApplicationType == ApplicationType.RemoteDesktopManager;

        public bool IsSleeping { get; private set; }

        public string MemoryUsageText => $"{Kernel.SystemService.CurrentMemoryUsage} MB";

        public string RunningSinceText => startTime.ToString(CultureInfo.CurrentCulture);

        public bool SupportAppleScript => IsMac;

        public string Version => Kernel.SystemService.AssemblyVersion;

        public void Exit()
        {
            OnClosing();
            Terminate();
        }

        /// <summary>
        /// Nothing here prompts, and this version keeps no list of opened entries to reopen, so unattended and
        /// saveOpenedConnections change nothing.
        /// </summary>
        public bool ForceExit(bool doExit = true, bool unattended = false, bool saveOpenedConnections = true, bool saveOptions = true)
        {
            OnClosing();
            if (saveOptions)
            {
                OptionManager.SaveAllOptions();
            }

            if (doExit)
            {
                Terminate();
            }

            return true;
        }

        /// <summary>
        /// The options, then the resource cultures, then the console arguments: a console command's exit code
        /// ends the start.
        /// </summary>
        public int? InitializePhaseOne(string[] args)
        {
            OptionManager.LoadOptions();

            UIResources.Culture = LocalizationManager.UICulture;
            MsgResources.Culture = LocalizationManager.UICulture;
            BusinessResources.Culture = LocalizationManager.UICulture;

            return ConsoleManager.ProcessArguments(args);
        }

        public bool IsProfileLevel(ProfilerLevel level) => OptionManager.Options.IsProfilerLevel(level);

        public bool ShowCertificatePrompt(X509Certificate2 cert, X509Chain chain) =>
            Kernel.UIService.ShowCertificatePrompt(cert, chain) is DialogResult.OK or DialogResult.Yes;

        /// <summary>
        /// A certificate whose chain builds under the system's trust is valid; otherwise the user decides, when
        /// asked to.
        /// </summary>
        public bool ValidateCertificate(X509Certificate certificate, X509Chain chain, bool prompt = true)
        {
            if (certificate == null)
            {
                return false;
            }

            var certificate2 = certificate as X509Certificate2 ?? new X509Certificate2(certificate);
            using (var check = new X509Chain())
            {
                if (check.Build(certificate2))
                {
                    return true;
                }
            }

            return prompt && ShowCertificatePrompt(certificate2, chain);
        }

        private void OnClosing()
        {
            if (!IsExiting)
            {
                IsExiting = true;
                ApplicationClosing?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
