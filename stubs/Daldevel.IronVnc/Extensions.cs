// Stand-in for Daldevel.IronVnc (not served by NuGet): the server-family extensions. QEMU's events
// are produced by the session; the others (Apple Remote Desktop and its AVC video, Dell iDRAC,
// VMware, UltraVNC chat, file transfer, the Intel AMT redirection handshake) are not implemented:
// their entry points refuse, so their event types are never produced.
namespace Daldevel.IronVnc;

// ── QEMU ─────────────────────────────────────────────────────────────────────

public enum QemuEventEnum
{
    ExtendedKeysAvailable,
    LedStateChange,
    PointerMotionModeChanged,
    Audio,
    AudioSettingChanged,
    AudioSessionFatal,
}

public enum QemuPointerMotionMode
{
    ServerDecides,
    Relative,
}

public sealed class QemuEvent : IDisposable
{
    internal QemuEvent(QemuEventEnum kind) => EnumType = kind;

    public QemuEventEnum EnumType { get; }
    public bool? CapsLock { get; internal init; }
    public bool? NumLock { get; internal init; }
    public bool? ScrollLock { get; internal init; }
    public QemuPointerMotionMode PointerMotionMode { get; internal init; }

    public void Dispose()
    {
    }
}

// ── Not implemented: their types exist for the callers, nothing produces them ─

public enum VmrcEventEnum { KeyPressLedsState, MonitorListChanged, SessionEnded, AudioFormatUnsupported, AudioData }

public sealed class VmrcEvent : IDisposable
{
    private VmrcEvent() { }
    public VmrcEventEnum EnumType { get; }
    public bool? CapsLock { get; }
    public bool? NumLock { get; }
    public bool? ScrollLock { get; }
    public void Dispose() { }
}

public enum ChatEventEnum { Opened, Message, Closed }

public sealed class ChatEvent
{
    private ChatEvent() { }
    public ChatEventEnum EnumType { get; }
    public string Message { get; }
}

public enum ArdEventEnum { StateChange, DragGesture }

public enum ArdStateChange
{
    UserClosedConnection, DisplaysAsleep, DisplaysActive, Paused, Resumed, ControlAllowed, ObserveOnly,
    DeviceLocked, DeviceUnlocked, UserSessionChanged,
}

public sealed class ArdEvent
{
    private ArdEvent() { }
    public ArdEventEnum EnumType { get; }
    public ArdStateChange StateChange { get; }
    public uint StateChangeCode { get; }
}

public enum ArdAvcEventEnum { SessionPrepare, SessionReady, SessionClosed, VideoRtcpResponse }

public sealed class ArdAvcEvent : IDisposable
{
    private ArdAvcEvent() { }
    public ArdAvcEventEnum EnumType { get; }
    public ArdAvcSessionPrepare TakeSessionPrepare() => null;
    public VecU8 TakeVideoRtcpResponse() => null;
    public void Dispose() { }
}

public sealed class ArdAvcSessionPrepare : IDisposable
{
    private ArdAvcSessionPrepare() { }
    public ushort VideoPort { get; }
    public ushort AudioPort { get; }
    public void CopyVideoSendMasterKey(byte[] target) => throw new NotSupportedException();
    public void CopyVideoRecvMasterKey(byte[] target) => throw new NotSupportedException();
    public void Dispose() { }
}

/// <summary>Apple's AVC video datagram cipher; not implemented.</summary>
public sealed class ArdAvcSession : IDisposable
{
    private ArdAvcSession() { }
    public static ArdAvcSession New(bool isClient, byte[] sendMasterKey, byte[] recvMasterKey) => throw Ard.Unsupported();
    public VecU8 EncryptRtcp(byte[] packet) => throw Ard.Unsupported();
    public ArdAvcMessage DecryptReceivedPacket(byte[] packet) => throw Ard.Unsupported();
    public void Dispose() { }
}

public sealed class ArdAvcMessage : IDisposable
{
    private ArdAvcMessage() { }
    public Action IntoVideoAction() => null;
    public void Dispose() { }
}

public enum ArdSessionSelectionTarget { AskToShare, VirtualDisplay, Console }

public enum ArdPasteboardMode { Sync, Manual }

public enum ArdConnectorState { InProgress, EncryptionUpgradeRequired, Connected, Failed }

public sealed class ArdConnectionResult
{
    private ArdConnectionResult() { }
}

public sealed class ArdServerInit
{
    private ArdServerInit() { }
    public static ArdServerInit New(ServerInit serverInit) => throw Ard.Unsupported();
}

public sealed class ArdConnectorOptions
{
    private ArdConnectorOptions() { }
    public static ArdConnectorOptions New(AuthenticatedData data) => throw Ard.Unsupported();
    public ArdPasteboardMode PasteboardMode { get; set; }
    public bool SessionEncryption { get; set; }
    public ResolutionQuality ResolutionQuality { get; set; }
    public void SetSessionTarget(ArdSessionSelectionTarget target) => throw Ard.Unsupported();
}

public sealed class ArdConnector
{
    private ArdConnector() { }
    public static ArdConnector New(ArdServerInit serverInit, ArdConnectorOptions options) => throw Ard.Unsupported();
    public ArdConnectorState State { get; }
    public ArdConnectionResult ConnectionResult { get; }
    public FrameInfo NextFrameInfo() => throw Ard.Unsupported();
    public void Step(byte[] input, WriteBuf output) => throw Ard.Unsupported();
    public void StepNoInput(WriteBuf output) => throw Ard.Unsupported();
    public ArdSessionEncryptionCodec TakeEncryptionCodec() => throw Ard.Unsupported();
    public void MarkTransportAsUpgraded() => throw Ard.Unsupported();
}

public sealed class ArdSessionEncryptionCodec
{
    private ArdSessionEncryptionCodec() { }
    public void Encrypt(byte[] plaintext, WriteBuf output) => throw Ard.Unsupported();
    public void Decrypt(byte[] ciphertext, WriteBuf output) => throw Ard.Unsupported();
    public OptionalUsize FindFrameLength(byte[] ciphertext) => throw Ard.Unsupported();
}

internal static class Ard
{
    internal static NotSupportedException Unsupported() => new("Apple Remote Desktop is not implemented.");
}

public enum IDracEventEnum { SessionInUse, SharingRequest, SharingApproval, ClientJoined, ClientExited, ClientList, PowerState, LedStatus }

public enum IDracAccessMode { FullAccess, ReadOnlyAccess, DenyAccess }

public enum IDracPowerOption { PowerOn, GracefulShutdown, PowerOff, WarmBoot, ColdBoot }

/// <summary>Boot devices, numbered as PririLix's IDracBootDevice.</summary>
public enum IDracBootOption
{
    Normal, Pxe, BiosSetup, LocalFloppy, LocalCdDvd, HardDisk, VirtualFloppy, VirtualCdDvdIso, LocalSdCard,
    LifecycleController, BiosBootManager, UefiDevicePath, UefiHttp, VirtualNetworkFile1, VirtualNetworkFile2,
}

public sealed class IDracEvent : IDisposable
{
    private IDracEvent() { }
    public IDracEventEnum EnumType { get; }
    public uint? ClientId { get; }
    public uint? SelfClientId { get; }
    public string ClientName { get; }
    public string IpAddress { get; }
    public IDracAccessMode ApprovedMode { get; }
    public IDracPowerOption? PowerState { get; }
    public byte? LedStatus { get; }
    public IDracClientIterator TakeClients() => null;
    public void Dispose() { }
}

public sealed class IDracClientInfo
{
    private IDracClientInfo() { }
    public uint ClientId { get; }
    public string UserName { get; }
    public string IpAddress { get; }
}

public sealed class IDracClientIterator
{
    private IDracClientIterator() { }
    public IDracClientInfo Next() => null;
}

/// <summary>Dell iDRAC's console messages mixed into the handshake; not implemented.</summary>
public sealed class IdracFilter : IDisposable
{
    private IdracFilter() { }
    public static IdracFilter New(byte[] key, bool requestSharedSession, IDracAccessMode sharingApproval) => throw Unsupported();
    public static IdracFilter NewWithManualSharingApproval(byte[] key, bool requestSharedSession) => throw Unsupported();
    public static byte MessageType() => throw Unsupported();
    public OptionalUsize FindFrameLength(byte[] buffered) => throw Unsupported();
    public void Filter(byte[] frame, WriteBuf output) => throw Unsupported();
    public void ApplyTo(Session session) => throw Unsupported();
    public void Dispose() { }
    private static NotSupportedException Unsupported() => new("Dell iDRAC is not implemented.");
}

/// <summary>Intel AMT's redirection handshake; not implemented.</summary>
public sealed class AmtHandshake
{
    private AmtHandshake() { }
    public static AmtHandshake New(string username, string password) => throw new NotSupportedException("The Intel AMT redirection handshake is not implemented.");
    public bool IsDone { get; }
    public OptionalUsize FindFrameLength(byte[] input) => throw new NotSupportedException();
    public ulong Step(byte[] input, WriteBuf output) => throw new NotSupportedException();
}

// ── File transfer (TightVNC / UltraVNC) ─────────────────────────────────────

/// <summary>The local side of file transfer, which is not implemented.</summary>
public sealed class FileSystemProvider
{
    private FileSystemProvider() { }
    public static FileSystemProvider NewWithDownloadDirectory(string directory) => new();
}

public sealed class ZipArchiver
{
    private ZipArchiver() { }
    public static ZipArchiver New() => new();
}

public enum FileTransferEventEnum { SessionOpened, Unavailable, SessionEnded, Started, Chunk, Progress, Completed, Failed, Content, CommandResponse }

public enum FileTransferDirection { Download, Upload }

public enum FileTransferContentEnum { DirectoryListing, Drives, Error }

public enum FileTransferCommandKind { CreateDirectory, DeleteFile, RenameItem }

public enum DriveKind { Fixed, Removable, CdRom, Remote }

public sealed class FileTransferEvent : IDisposable
{
    private FileTransferEvent() { }
    public FileTransferEventEnum? EnumType { get; }
    public FileTransferDirection StartedDirection { get; }
    public ulong? StartedSize { get; }
    public string StartedFileName { get; }
    public ulong? ChunkSize { get; }
    public ulong? DeltaSize { get; }
    public IronVncErrorKind? FailureKind { get; }
    public string FailureMessage { get; }
    public FileTransferContent TakeContent() => null;
    public FileTransferCommandResponse TakeCommandResponse() => null;
    public void Dispose() { }
}

public sealed class FileTransferContent : IDisposable
{
    private FileTransferContent() { }
    public FileTransferContentEnum? EnumType { get; }
    public string DirectoryPath { get; }
    public IronVncErrorKind? ErrorKind { get; }
    public string ErrorMessage { get; }
    public DirectoryEntryIterator TakeDirectoryEntries() => null;
    public DriveIterator TakeDrives() => null;
    public void Dispose() { }
}

public sealed class DirectoryEntry
{
    private DirectoryEntry() { }
    public string Name { get; }
    public bool IsDirectory { get; }
    public ulong? Size { get; }
    public long? WriteTimeUnixSeconds { get; }
}

public sealed class DirectoryEntryIterator : IDisposable
{
    private DirectoryEntryIterator() { }
    public nuint Remaining { get; }
    public DirectoryEntry Next() => null;
    public void Dispose() { }
}

public sealed class Drive
{
    private Drive() { }
    public string Letter { get; }
    public DriveKind Kind { get; }
}

public sealed class DriveIterator : IDisposable
{
    private DriveIterator() { }
    public nuint Remaining { get; }
    public Drive Next() => null;
    public void Dispose() { }
}

public sealed class FileTransferCommandResponse
{
    private FileTransferCommandResponse() { }
    public FileTransferCommandKind Command { get; }
    public string Item { get; }
    public bool Succeeded { get; }
}
