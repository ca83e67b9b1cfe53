/*
 * Declares the application-wide service: environment flags, naming and version data, exit control,
 * two-phase startup and certificate checks. A static flag on the interface itself records that
 * loading has finished and is shared across the whole process, not held per implementation.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Services;

public interface IApplicationService : IService
{
    event EventHandler ApplicationClosing;

    /// <summary>
    /// True once the front end's main window has loaded (it calls ApplicationLoaded).
    /// </summary>
    static bool IsApplicationLoaded { get; private set; }

    static void ApplicationLoaded() => IsApplicationLoaded = true;

    string ApplicationName { get; }
    string ApplicationInstallUniqueID { get; }

    IApplicationDescriptor Descriptor { get; }
    bool DesignMode { get; }

    bool Is64Bit { get; }
    bool IsAppImage { get; }
    bool IsBRAROVANConsole { get; }
    bool IsExiting { get; }
    bool IsFlatpak { get; }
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

    bool ForceExit(bool doExit = true, bool unattended = false, bool saveOpenedConnections = true, bool saveOptions = true);

    /// <summary>
    /// Returns a nullable int, so a caller can tell "no value" apart from any number.
    /// </summary>
    int? InitializePhaseOne(string[] args);

    void InitializePhaseTwo(string[] args, bool firstlaunch = false);

    bool IsProfileLevel(ProfilerLevel level);

    /// <summary>
    /// Takes the richer X509Certificate2, while ValidateCertificate accepts the base
    /// X509Certificate.
    /// </summary>
    bool ShowCertificatePrompt(X509Certificate2 cert, X509Chain chain);

    /// <summary>
    /// prompt defaults to true, so a caller wanting a check with no prompt must pass false.
    /// </summary>
    bool ValidateCertificate(X509Certificate certificate, X509Chain chain, bool prompt = true);
}
