/*
 * A mutable bag of connection options: target address and credentials, security and encryption
 * choices, display and encoding preferences, options prefixed for particular server kinds, and the
 * list of transport upgraders. Unset reference properties stay null, and unset enum properties
 * keep their zero value.
 */
namespace PririLix.IronVnc.Core;

using System.Net.Security;

using PririLix.Core;

public class VncSessionSettings : ISessionSettings
{
    public Func<ISessionTransport> TransportFactory { get; set; }
    /// <summary>
    /// Defaults to an empty string rather than null.
    /// </summary>
    public string ServerAddress { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to 5900, and the value is not range-checked here.
    /// </summary>
    public int Port { get; set; } = 5900;
    public string Username { get; set; }
    public string Password { get; set; }
    public Func<VncCredentialsRequirement, CancellationToken, Task<VncCredentials>> CredentialsCallback { get; set; }
    /// <summary>
    /// Nullable, so it is null unless a caller sets it.
    /// </summary>
    public VncSecurityType? ForcedSecurityType { get; set; }
    public ArdPasteboardMode ArdPasteboardMode { get; set; }
    public Action<string> Log { get; set; }
    public bool ArdSessionEncryption { get; set; }
    /// <summary>
    /// Defaults to true.
    /// </summary>
    public bool SharedDesktop { get; set; } = true;
    public VncResolutionQuality ResolutionQuality { get; set; } = VncResolutionQuality.High;
    public ArdSessionTarget? ArdSessionTarget { get; set; }
    public string PreConnectionBlob { get; set; }
    public uint PreConnectionBlobId { get; set; }
    public VncColorDepth ColorDepth { get; set; }
    public VncEncoding PreferredEncoding { get; set; }
    public VncServerVariant Variant { get; set; }
    /// <summary>
    /// Defaults to true.
    /// </summary>
    public bool RequestCursorUpdates { get; set; } = true;
    public RemoteCertificateValidationCallback CertificateValidationCallback { get; set; }
    public Func<VncServerRsaKey, CancellationToken, Task<bool>> ServerRsaKeyValidationCallback { get; set; }
    /// <summary>
    /// Defaults to true, unlike most boolean options here.
    /// </summary>
    public bool RequireDsmPlugin { get; set; } = true;
    public string DsmPluginPath { get; set; }
    public UltraVncDisplayMode UltraVncDisplayMode { get; set; }
    public int? JpegQuality { get; set; }
    public int? CompressionLevel { get; set; }
    public string FileTransferDownloadDirectory { get; set; }
    public byte[] IDracVirtualConsoleKey { get; set; }
    public bool IDracRequestSharedSession { get; set; }
    public IDracSharingApproval IDracSharingApproval { get; set; }
    /// <summary>
    /// The property is get-only but the list is mutable and starts empty, so callers add upgraders
    /// instead of replacing the list. Each upgrader's CanUpgrade selects the security types it
    /// handles.
    /// </summary>
    public IList<IVncTransportUpgrader> TransportUpgraders { get; } = new List<IVncTransportUpgrader>();
}
