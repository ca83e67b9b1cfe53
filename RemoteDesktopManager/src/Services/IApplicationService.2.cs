/*
 * Declares the application-wide service contract: read-only facts about the running process and
 * platform, a closing event, startup split into two phase calls, exit calls, and X.509 certificate
 * checks. As an interface with no default members, it holds no code or state of its own, and
 * implementers supply every member.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IApplicationService : IService
    {
        event EventHandler ApplicationClosing;

        string ApplicationName { get; }

        IApplicationDescriptor Descriptor { get; }

        bool DesignMode { get; }

        bool Is64Bit { get; }

        bool IsBRAROVANConsole { get; }

        bool IsExiting { get; }

        bool IsInternetConnected { get; }

        bool IsLauncher { get; }

        bool IsMac { get; }

        bool IsProfileEnabled { get; }

        bool IsRemoteDesktopManager { get; }

        bool IsSleeping { get; }

        string MemoryUsageText { get; }

        string RunningSinceText { get; }

        bool SupportAppleScript { get; }

        string Version { get; }

        void DoEvents();

        void Exit();

        /// <summary>
        /// With no arguments, doExit, saveOpenedConnections and saveOptions are true and unattended
        /// is false.
        /// </summary>
        bool ForceExit(bool doExit = true, bool unattended = false, bool saveOpenedConnections = true, bool saveOptions = true);

        int? InitializePhaseOne(string[] args);

        void InitializePhaseTwo(string[] args, bool firstlaunch = false);

        bool IsProfileLevel(ProfilerLevel level);

        bool ShowCertificatePrompt(X509Certificate2 cert, X509Chain chain);

        /// <summary>
        /// Called with only a certificate and a chain, prompt is true.
        /// </summary>
        bool ValidateCertificate(X509Certificate certificate, X509Chain chain, bool prompt = true);

        string ApplicationInstallUniqueID { get; }
    }
}
