// Stand-in for Daldevel.IronVnc (not served by NuGet): the caller's input as client messages -
// KeyEvent, PointerEvent, ClientCutText, SetDesktopSize and QEMU's extended key event. The actions
// of the extensions this replacement does not implement (Apple, UltraVNC, TightVNC file transfer,
// Dell iDRAC) are refused when they are made.
namespace Daldevel.IronVnc;

public enum MouseButton
{
    Left,
    Middle,
    Right,
}

public enum TouchPhase
{
    Began,
    Changed,
    Ended,
    Cancelled,
}

public enum KeyLocation
{
    Standard,
    Left,
    Right,
}

public enum NamedKey
{
    Shift,
    Control,
    Alt,
    Meta,
    Super,
    Hyper,
    CapsLock,
    NumLock,
    ScrollLock,
    Enter,
    Tab,
    Backspace,
    Escape,
    Delete,
    Insert,
    Home,
    End,
    PageUp,
    PageDown,
    ArrowLeft,
    ArrowUp,
    ArrowRight,
    ArrowDown,
    Pause,
    PrintScreen,
    F1,
    F2,
    F3,
    F4,
    F5,
    F6,
    F7,
    F8,
    F9,
    F10,
    F11,
    F12,
}

/// <summary>A key as the X keysym RFB's KeyEvent carries.</summary>
public sealed class Key
{
    internal Key(uint keysym) => Keysym = keysym;

    internal uint Keysym { get; }
}

public static class KeyCreator
{
    public static Key FromKeysym(uint keysym) => new(keysym);

    /// <summary>The keysym of a named key; modifiers take their left or right keysym by location.</summary>
    public static Key FromNamedKey(NamedKey key, KeyLocation location)
    {
        var right = location == KeyLocation.Right ? 1u : 0u;
        uint keysym = key switch
        {
            NamedKey.Shift => 0xFFE1 + right,
            NamedKey.Control => 0xFFE3 + right,
            NamedKey.Meta => 0xFFE7 + right,
            NamedKey.Alt => 0xFFE9 + right,
            NamedKey.Super => 0xFFEB + right,
            NamedKey.Hyper => 0xFFED + right,
            NamedKey.CapsLock => 0xFFE5,
            NamedKey.NumLock => 0xFF7F,
            NamedKey.ScrollLock => 0xFF14,
            NamedKey.Enter => 0xFF0D,
            NamedKey.Tab => 0xFF09,
            NamedKey.Backspace => 0xFF08,
            NamedKey.Escape => 0xFF1B,
            NamedKey.Delete => 0xFFFF,
            NamedKey.Insert => 0xFF63,
            NamedKey.Home => 0xFF50,
            NamedKey.End => 0xFF57,
            NamedKey.PageUp => 0xFF55,
            NamedKey.PageDown => 0xFF56,
            NamedKey.ArrowLeft => 0xFF51,
            NamedKey.ArrowUp => 0xFF52,
            NamedKey.ArrowRight => 0xFF53,
            NamedKey.ArrowDown => 0xFF54,
            NamedKey.Pause => 0xFF13,
            NamedKey.PrintScreen => 0xFF61,
            >= NamedKey.F1 and <= NamedKey.F12 => 0xFFBE + (uint)(key - NamedKey.F1),
            _ => throw new ArgumentOutOfRangeException(nameof(key), key, "Not a named key."),
        };
        return new Key(keysym);
    }
}

/// <summary>One thing the caller wants sent to the server.</summary>
public sealed class Action
{
    private readonly System.Action<Session, WriteBuf> _write;

    private Action(System.Action<Session, WriteBuf> write) => _write = write;

    internal void Write(Session session, WriteBuf output) => _write(session, output);

    public static Action Key(bool isDown, Key key) => new((s, b) => s.WriteKey(b, isDown, key.Keysym));

    public static Action QemuExtendedKey(bool isDown, uint keysym, uint qemuKeycode) => new((s, b) => s.WriteQemuKey(b, isDown, keysym, qemuKeycode));

    public static Action PointerMoved(ushort x, ushort y) => new((s, b) => s.WritePointer(b, x, y));

    public static Action MouseButton(bool isDown, MouseButton button) => new((s, b) => s.WriteButton(b, isDown, button));

    /// <summary>Wheel notches; positive Y scrolls up and positive X right.</summary>
    public static Action MouseWheel(float deltaX, float deltaY) => new((s, b) => s.WriteWheel(b, deltaX, deltaY));

    /// <summary>Touch scrolling in pixels, with the signs of <see cref="MouseWheel"/>.</summary>
    public static Action TouchWheel(float deltaPixelX, float deltaPixelY, TouchPhase phase) => new((s, b) => s.WriteTouchWheel(b, deltaPixelX, deltaPixelY, phase));

    public static Action SetDesktopSize(ushort width, ushort height, uint flags) => new((s, b) => s.WriteDesktopSize(b, width, height));

    public static Action SendClipboardText(string text) => new((_, b) => Session.WriteCutText(b, text ?? string.Empty));

    public static Action SendClipboardCapabilities(ClipboardCapabilities capabilities) => Extended(capabilities.Encode());

    public static Action SendClipboardProvide(ClipboardProvide provide) => Extended(provide.Encode());

    public static Action SendClipboardNotify(ClipboardFormatSet formats) => Extended(ClipboardProvide.ClipboardMessage((uint)ClipboardAction.Notify | formats.Flags, Array.Empty<byte>()));

    public static Action SendClipboardRequest(ClipboardFormatSet formats) => Extended(ClipboardProvide.ClipboardMessage((uint)ClipboardAction.Request | formats.Flags, Array.Empty<byte>()));

    public static Action SendClipboardPeek() => Extended(ClipboardProvide.ClipboardMessage((uint)ClipboardAction.Peek, Array.Empty<byte>()));

    private static Action Extended(byte[] payload) => new((s, b) => s.WriteExtendedClipboard(b, payload));

    // ── Extensions this replacement does not implement ───────────────────────

    public static Action ChatOpen() => throw Unsupported("UltraVNC chat");
    public static Action ChatClose() => throw Unsupported("UltraVNC chat");
    public static Action ChatMessage(string message) => throw Unsupported("UltraVNC chat");
    public static Action UltraSwitchDesktop() => throw Unsupported("UltraVNC desktop switching");
    public static Action RequestArdClipboard() => throw Unsupported("Apple Remote Desktop");
    public static Action SetArdServerScaling(double scalingFactor) => throw Unsupported("Apple Remote Desktop");
    public static Action ArdMagnify(double scaleFactor) => throw Unsupported("Apple Remote Desktop");
    public static Action ArdRotation(double rotation) => throw Unsupported("Apple Remote Desktop");
    public static Action ArdLookup() => throw Unsupported("Apple Remote Desktop");
    public static Action ArdPageSwipe(uint motion, uint swipeMask, float progress, float positionX, float positionY,
        float velocityX, float velocityY, float velocityZ, uint flagBits, uint flavor) => throw Unsupported("Apple Remote Desktop");
    public static Action SetArdSessionVisibility(bool show, string text) => throw Unsupported("Apple Remote Desktop");
    public static Action LockArdScreen(string text) => throw Unsupported("Apple Remote Desktop");
    public static Action UnlockArdScreen() => throw Unsupported("Apple Remote Desktop");
    public static Action SetArdDisplay(uint displayId) => throw Unsupported("Apple Remote Desktop");
    public static Action ArdScrollWheel(short deltaX, short deltaY, short deltaZ, uint pointDeltaZ, uint reserved1, uint reserved2,
        uint pointDeltaX, uint pointDeltaY, uint reserved3, uint scrollPhase, uint momentumPhase, uint scrollCount, uint flags)
        => throw Unsupported("Apple Remote Desktop");
    public static Action FileTransferSessionOpen(FileSystemProvider fileSystem, ZipArchiver archiver) => throw Unsupported("File transfer");
    public static Action FileTransferSessionEnd() => throw Unsupported("File transfer");
    public static Action RequestDrives() => throw Unsupported("File transfer");
    public static Action RequestDirectoryContent(string path) => throw Unsupported("File transfer");
    public static Action FileDownload(string path, ulong size, bool compress) => throw Unsupported("File transfer");
    public static Action DirectoryDownload(string path, bool compress) => throw Unsupported("File transfer");
    public static Action FileUpload(string localPath, string remotePath, bool compress, ZipArchiver archiver) => throw Unsupported("File transfer");
    public static Action FileTransferAbort() => throw Unsupported("File transfer");
    public static Action FileTransferSendNextChunk() => throw Unsupported("File transfer");
    public static Action CreateRemoteDirectory(string path) => throw Unsupported("File transfer");
    public static Action DeleteRemoteFile(string path) => throw Unsupported("File transfer");
    public static Action RenameRemoteItem(string path, string newPath) => throw Unsupported("File transfer");
    public static Action IdracSharingRequest() => throw Unsupported("Dell iDRAC");
    public static Action IdracSharingApproval(IDracAccessMode mode, uint clientId) => throw Unsupported("Dell iDRAC");
    public static Action IdracPowerOperation(IDracPowerOption option) => throw Unsupported("Dell iDRAC");
    public static Action IdracBootOperation(IDracBootOption option) => throw Unsupported("Dell iDRAC");
    public static Action IdracVflashBoot(string partitionId) => throw Unsupported("Dell iDRAC");
    public static Action IdracUpdateStatistics(bool enabled) => throw Unsupported("Dell iDRAC");

    private static NotSupportedException Unsupported(string name) => new($"{name} is not implemented.");
}
