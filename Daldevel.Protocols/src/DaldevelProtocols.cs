/*
 * Holds library-wide settings: agent type, known-hosts paths, PKCS#11 provider paths and the
 * synchronization context captured by Initialize. It also builds a cached version string and the
 * smart card provider text for the current OS.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

/// <summary>
/// Global class containing OS-level properties.
/// </summary>
public static class DaldevelProtocols
{
    static SshAgentType sshAgentType;

    public static SshAgentType SshAgentType
    {
        // On any OS other than Windows the getter reports OPENSSH whatever was set; the stored
        // value applies only on Windows.
        get
        {
            if (!OperatingSystem.IsWindows())
            {
                return SshAgentType.OPENSSH;
            }
            return sshAgentType;
        }
        set => sshAgentType = value;
    }


    public static string SshKnownHostsPath { get; set; }
    public static string SslCertificateKnownHostsPath { get; set; }

    static SynchronizationContext sync;

    /// <summary>
    /// If Initialize has not captured a context, falls back to the thread's current context, then
    /// to a new default context created on each read.
    /// </summary>
    internal static SynchronizationContext SyncContext => sync ??
                                                 SynchronizationContext.Current ?? new SynchronizationContext();
    public static string[] Pkcs11ProviderPaths { get; set; }

    public static void Initialize(bool noUI = false)
    {
        // Only a call that captures a context sets it; a call that throws leaves it unset, so
        // Initialize can be retried.
        if (sync != null)
        {
            return;
        }

        sync = SynchronizationContext.Current;

        if (sync == null)
        {
            // With noUI, a plain SynchronizationContext is installed on the calling thread and
            // captured. Without noUI, a thread lacking a context is rejected.
            if (noUI)
            {
#pragma warning disable CA1416
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
#pragma warning restore CA1416
                sync = SynchronizationContext.Current;
                return;
            }
            
            throw new InvalidOperationException("No SynchronizationContext available. Make sure to call Initialize from a UI thread or set noUI to true.");
        }
    }

    static string version;

    public static string Version {
        get {
            // Built on the first read and cached for later reads.
            if (version != null)
            {
                return version;
            }
            
            string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
            string osName = "Unknown OS";
            if (OperatingSystem.IsWindows())
                osName = "Windows";
            else if (OperatingSystem.IsMacOS())
                osName = "macOS";
            else if (OperatingSystem.IsLinux())
                osName = "Linux";
            else if (OperatingSystem.IsIOS())
                osName = "iOS";
            else if (OperatingSystem.IsAndroid())
                osName = "Android";
            version = "Daldevel.ProtocolsSharp: " + assemblyVersion + " OS: " + osName;
            return version;
        }
    }

    public static string StringFromSmartCardMethod(SetSmartCardCertificateMethod method)
    {
        string buffer = string.Empty;

        if (OperatingSystem.IsWindows())
        {
            // On Windows every method except PKCS adds a CAPI line; elsewhere CAPI becomes AUTO so
            // provider lines can still follow. For example, Windows with AUTO and the single path
            // a.so yields CAPI then PKCS11:a.so, each followed by a newline.
            if (method != SetSmartCardCertificateMethod.PKCS)
            {
                buffer = "CAPI\n";
            }
        }
        else
            if (method == SetSmartCardCertificateMethod.CAPI)
            {
                method = SetSmartCardCertificateMethod.AUTO;
            }

        if (Pkcs11ProviderPaths != null && Pkcs11ProviderPaths.Length > 0 && method != SetSmartCardCertificateMethod.CAPI)
        {
            foreach (string path in Pkcs11ProviderPaths)
            {
                buffer += $"PKCS11:{path}\n";
            }
        }

        // Returns null rather than an empty string when there is no provider, such as Windows with
        // PKCS and no provider paths.
        return buffer.Length > 0 ? buffer : null;
    }
}
