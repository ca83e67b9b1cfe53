namespace PririLix.ILo;

using System;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using PririLix.Core;

/// <summary>
/// Configuration for a native iLO console session, including the authentication
/// credentials.
/// </summary>
public class ILoSessionSettings : ISessionSettings
    {
    /// <summary>The iLO server hostname or IP address.</summary>
    public string ServerAddress { get; set; } = string.Empty;

    /// <summary>The iLO port (default 443).</summary>
    public int Port { get; set; } = 443;

    /// <summary>HTTPS certificate validation callback. <see langword="null"/> uses platform defaults.</summary>
    public RemoteCertificateValidationCallback? CertificateValidationCallback { get; set; }

    /// <summary>Proxy for outbound requests. Native clients only - not for Avalonia WASM.</summary>
    public System.Net.IWebProxy? Proxy { get; set; }

    /// <summary>The iLO username.</summary>
    public string Username { get; set; } = string.Empty;

    /// <summary>The iLO password.</summary>
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// The wire generation. Auto probes v1 first (iLO 4 archives, pre-AHS iLO 5 builds)
    /// and falls back to v2, skipping the server's 30-second downgrade wait.
    /// </summary>
    public ILoGeneration Generation { get; set; }

    /// <summary>How long the auto-probe waits for a v1 reply before trying v2.</summary>
    public TimeSpan GenerationProbeTimeout { get; set; } = TimeSpan.FromMilliseconds(500);

    /// <summary>Pointer report coalescing interval (<c>MouseMoveEvents</c> 30ms timer).</summary>
    public TimeSpan PointerCoalesceInterval { get; set; } = TimeSpan.FromMilliseconds(30);

    /// <summary>
    /// View-only: video is received and pointer/keyboard input is never sent (AccessMode.View).
    /// </summary>
    public bool ViewOnly { get; set; }

    /// <summary>
    /// Shared viewer-busy prompt: return <see langword="true"/> to connect with reduced
    /// privilege (view-only) while another video viewer holds the slot. Return
    /// <see langword="false"/>, or leave <see langword="null"/>, to abandon the connection.
    /// </summary>
    public Func<CancellationToken, Task<bool>>? ConsoleBusyCallback { get; set; }

    /// <summary>
    /// Asked when another administrator sends an RCIS seize request (iLO 5). Return
    /// <see langword="true"/> to release the console. Auto-releases after the firmware's
    /// 45-second timeout when no decision is made.
    /// </summary>
    public Func<ILoPeerInfo, CancellationToken, Task<bool>>? SeizeRequestCallback { get; set; }

    /// <summary>Asked when another user requests a shared console (iLO 5), with the same timeout.</summary>
    public Func<ILoPeerInfo, CancellationToken, Task<bool>>? ShareRequestCallback { get; set; }

    /// <summary>
    /// Maps a character to a (HID usage, needs-shift) pair for <see cref="ILoSession.SendTextAsync"/>
    /// (letters, digits, Enter, Tab, ...); characters it does not return use the built-in
    /// US-layout mapper, and unmapped ones are dropped and logged. Desktop editors set this from
    /// the active input source; <see langword="null"/> keeps the built-in-only behavior.
    /// </summary>
    public Func<char, (byte Key, bool NeedsShift)?>? TextKeyOverride { get; set; }

    /// <summary>
    /// Called with diagnostic lines that are worth seeing but are not part of the control flow
    /// (unhandled IRC codes, dropped encoder flushes, ...). <see langword="null"/> discards them.
    /// </summary>
    public Action<string>? Log { get; set; }
    }
