// Stand-in for Daldevel.IronVnc (not served by NuGet): a connected RFB session (RFC 6143 sections
// 7.5 and 7.6). It keeps the framebuffer in BGRA, turns server messages into events the caller
// polls, and encodes the caller's actions as client messages.
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.IronVnc;

public enum SessionEventEnum
{
    FramebufferUpdated,
    FramebufferSetResizing,
    FramebufferResized,
    Callback,
    NewDisplaysAvailable,
    PointerMoved,
    PointerIconUpdated,
    PointerDefault,
    PointerHidden,
    Clipboard,
    Chat,
    FileTransfer,
    Extension,
    Terminated,
}

public enum MatchResult
{
    NotMatched,
    Matched,
}

/// <summary>Apple Remote Desktop's resolution trade-off; other servers have no such setting.</summary>
public enum ResolutionQuality
{
    Balanced,
    Fast,
}

public sealed class FramebufferRegion
{
    internal FramebufferRegion(int left, int top, int width, int height) => (Left, Top, Width, Height) = (left, top, width, height);

    public int Left { get; }
    public int Top { get; }
    public int Width { get; }
    public int Height { get; }
}

public sealed class FramebufferSize
{
    internal FramebufferSize(int width, int height) => (Width, Height) = ((uint)width, (uint)height);

    public uint Width { get; }
    public uint Height { get; }
}

public sealed class PointerPosition
{
    internal PointerPosition(int x, int y) => (X, Y) = ((ushort)x, (ushort)y);

    public ushort X { get; }
    public ushort Y { get; }
}

/// <summary>Work the session wants done while the caller polls, writing into the caller's buffer.</summary>
public sealed class SessionCallback
{
    private readonly Action<Session, WriteBuf> _call;

    internal SessionCallback(Action<Session, WriteBuf> call) => _call = call;

    public void Call(Session session, WriteBuf output) => _call(session, output);
}

public sealed class SessionEvent : IDisposable
{
    private object _payload;

    internal SessionEvent(SessionEventEnum kind, object payload = null)
    {
        EnumType = kind;
        _payload = payload;
    }

    public SessionEventEnum? EnumType { get; }

    public FramebufferRegion FramebufferUpdated => _payload as FramebufferRegion;

    public bool? FramebufferSetResizing => _payload as bool?;

    public FramebufferSize FramebufferResized => _payload as FramebufferSize;

    public PointerPosition PointerMoved => _payload as PointerPosition;

    public SessionCallback TakeCallback() => Take<SessionCallback>();

    public Clipboard TakeClipboard() => Take<Clipboard>();

    public ChatEvent TakeChat() => Take<ChatEvent>();

    public FileTransferEvent TakeFileTransfer() => Take<FileTransferEvent>();

    public MatchResult IsArdAvcEvent() => Is<ArdAvcEvent>();
    public MatchResult IsArdEvent() => Is<ArdEvent>();
    public MatchResult IsVmrcEvent() => Is<VmrcEvent>();
    public MatchResult IsQemuEvent() => Is<QemuEvent>();
    public MatchResult IsIdracEvent() => Is<IDracEvent>();

    public ArdAvcEvent TakeArdAvcEvent() => Take<ArdAvcEvent>();
    public ArdEvent TakeArdEvent() => Take<ArdEvent>();
    public VmrcEvent TakeVmrcEvent() => Take<VmrcEvent>();
    public QemuEvent TakeQemuEvent() => Take<QemuEvent>();
    public IDracEvent TakeIdracEvent() => Take<IDracEvent>();

    private MatchResult Is<T>() => _payload is T ? MatchResult.Matched : MatchResult.NotMatched;

    private T Take<T>() where T : class
    {
        var payload = _payload as T;
        if (payload is not null)
        {
            _payload = null;
        }

        return payload;
    }

    public void Dispose()
    {
    }
}

/// <summary>The cursor shape the server last sent (Cursor pseudo-encoding), as straight RGBA.</summary>
public sealed class PointerIcon : IDisposable
{
    private readonly byte[] _rgba;

    internal PointerIcon(int width, int height, int hotspotX, int hotspotY, byte[] rgba)
    {
        Width = width;
        Height = height;
        HotspotX = hotspotX;
        HotspotY = hotspotY;
        _rgba = rgba;
    }

    public int Width { get; }
    public int Height { get; }
    public int HotspotX { get; }
    public int HotspotY { get; }
    public int PixelsByteLen => _rgba?.Length ?? 0;

    public bool IsValid() => _rgba is not null && Width > 0 && Height > 0;

    public void FillPixelsRgba(byte[] target) => _rgba.CopyTo(target, 0);

    public void Dispose()
    {
    }
}

/// <summary>One screen of the server's layout (ExtendedDesktopSize).</summary>
public sealed class Display
{
    internal Display(uint id, int width, int height, uint flags)
    {
        Id = id;
        Width = (uint)width;
        Height = (uint)height;
        Flags = flags;
    }

    public uint Id { get; }
    public uint Width { get; }
    public uint Height { get; }
    public double ScaleFactor => 1.0;
    internal uint Flags { get; }
}

public sealed class DisplayIterator
{
    private readonly Queue<Display> _displays;

    internal DisplayIterator(IEnumerable<Display> displays) => _displays = new Queue<Display>(displays);

    public Display Next() => _displays.Count > 0 ? _displays.Dequeue() : null;
}

public sealed partial class Session : IDisposable
{
    private const int TouchWheelPixelsPerStep = 20;

    private readonly RfbPixelFormat _format;
    private readonly List<int> _encodings;
    private readonly Queue<SessionEvent> _events = new();
    private readonly (int Width, int Height) _requestedSize;
    private readonly bool _qemu;
    private uint[] _framebuffer;
    private int _width;
    private int _height;
    private List<Display> _screens = new();
    private bool _resizeSupported;
    private bool _resizeRequested;
    private bool _fullUpdateNeeded;
    private bool _qemuExtendedKeys;
    private bool _serverExtendedClipboard;
    private PointerIcon _pointerIcon;
    private int _buttons;
    private int _pointerX;
    private int _pointerY;
    private float _wheelX;
    private float _wheelY;
    private bool _disposed;

    internal Session(SessionBuilder builder)
    {
        var init = builder.ServerInit;
        ServerName = init.Name;
        _format = builder.PixelFormat ?? init.PixelFormat;
        if (!_format.TrueColour)
        {
            throw new NotSupportedException("Colour-map pixel formats are not implemented.");
        }

        _encodings = builder.Encodings();
        _requestedSize = builder.DesktopSize;
        _qemu = builder.Qemu;
        Resize(init.Width, init.Height);
        var sendFormat = builder.PixelFormat is not null;
        var requestUpdate = !builder.SkipInitialUpdate;
        _events.Enqueue(new SessionEvent(SessionEventEnum.Callback, new SessionCallback((_, output) => WriteSetup(output, sendFormat, requestUpdate))));
    }

    public string ServerName { get; private set; }

    public ResolutionQuality ResolutionQuality { get; set; }

    /// <summary>File transfer comes from the TightVNC and UltraVNC extensions, which are not implemented.</summary>
    public bool FileTransferAvailable => false;

    public PointerIcon PointerIcon => _pointerIcon ?? new PointerIcon(0, 0, 0, 0, null);

    public DisplayIterator Displays => new(_screens);

    public SessionEvent PopEvent(MustPoll mustPoll) => _events.Count > 0 ? _events.Dequeue() : null;

    public ReadyToProcess PollEnd(MustPoll mustPoll)
    {
        _events.Clear();
        return new ReadyToProcess();
    }

    /// <summary>The length of the server message that starts <paramref name="buffered"/>, once enough of it is there to tell.</summary>
    public OptionalUsize FindFrameLength(byte[] buffered, ReadyToProcess ready)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        var length = buffered.Length == 0 ? -1 : buffered[0] switch
        {
            0 => UpdateLength(buffered),
            1 => buffered.Length < 6 ? -1 : 6 + (U16(buffered, 4) * 6),
            2 => 1,
            3 => buffered.Length < 8 ? -1 : 8 + Math.Abs((long)S32(buffered, 4)),
            _ => throw IronVncException.Protocol($"Unknown server message type {buffered[0]}."),
        };
        return length < 0 ? OptionalUsize.None : OptionalUsize.Some(length);
    }

    /// <summary>Applies one whole server message; replies (such as the next update request) go to <paramref name="output"/>.</summary>
    public MustPoll ProcessFrame(byte[] frame, WriteBuf output, ReadyToProcess ready)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        switch (frame[0])
        {
            case 0:
                ApplyUpdate(frame);
                var incremental = !_fullUpdateNeeded;
                _fullUpdateNeeded = false;
                RequestResizeOnce(output);
                WriteUpdateRequest(output, incremental);
                break;
            case 3:
                ReadServerCutText(frame);
                break;

            // SetColourMapEntries (1) and Bell (2) change nothing for a true-colour client.
        }

        return new MustPoll();
    }

    public MustPoll ProcessAction(Action action, WriteBuf output, ReadyToProcess ready)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        action.Write(this, output);
        return new MustPoll();
    }

    /// <summary>RFB has no closing message: the connection just ends.</summary>
    public void Shutdown(WriteBuf output)
    {
    }

    /// <summary>Copies a rectangle of the framebuffer as tightly packed BGRA rows.</summary>
    public void CopySubImageBgra(nuint left, nuint top, nuint width, nuint height, byte[] target)
    {
        int x = (int)left, y = (int)top, w = (int)width, h = (int)height;
        if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > _width || y + h > _height || target.Length < w * h * 4)
        {
            throw new IronVncException(IronVncErrorKind.AttributeOutOfBounds, $"{w}x{h} at {x},{y} is outside the {_width}x{_height} framebuffer.");
        }

        var pixels = MemoryMarshal.Cast<byte, uint>(target.AsSpan(0, w * h * 4));
        for (var row = 0; row < h; row++)
        {
            _framebuffer.AsSpan(((y + row) * _width) + x, w).CopyTo(pixels.Slice(row * w, w));
        }
    }

    public void Dispose() => _disposed = true;

    // ── Client messages ──────────────────────────────────────────────────────

    private void WriteSetup(WriteBuf output, bool sendFormat, bool requestUpdate)
    {
        if (sendFormat)
        {
            output.U8(0);
            output.Write(stackalloc byte[3]);
            _format.Write(output);
        }

        output.U8(2);
        output.U8(0);
        output.U16(_encodings.Count);
        foreach (var encoding in _encodings)
        {
            output.U32((uint)encoding);
        }

        if (requestUpdate)
        {
            WriteUpdateRequest(output, incremental: false);
        }
    }

    private void WriteUpdateRequest(WriteBuf output, bool incremental)
    {
        output.U8(3);
        output.U8(incremental ? 1 : 0);
        output.U16(0);
        output.U16(0);
        output.U16(_width);
        output.U16(_height);
    }

    internal void WriteKey(WriteBuf output, bool down, uint keysym)
    {
        output.U8(4);
        output.U8(down ? 1 : 0);
        output.U16(0);
        output.U32(keysym);
    }

    /// <summary>QEMU's key event carries the PC keycode too, once the server has said it takes them.</summary>
    internal void WriteQemuKey(WriteBuf output, bool down, uint keysym, uint keycode)
    {
        if (!_qemuExtendedKeys)
        {
            WriteKey(output, down, keysym);
            return;
        }

        output.U8(255);
        output.U8(0);
        output.U16(down ? 1 : 0);
        output.U32(keysym);
        output.U32(keycode);
    }

    internal void WritePointer(WriteBuf output, int x, int y)
    {
        _pointerX = Math.Clamp(x, 0, Math.Max(0, _width - 1));
        _pointerY = Math.Clamp(y, 0, Math.Max(0, _height - 1));
        WritePointerEvent(output, _buttons);
    }

    internal void WriteButton(WriteBuf output, bool down, MouseButton button)
    {
        var bit = button switch
        {
            MouseButton.Middle => 2,
            MouseButton.Right => 4,
            _ => 1,
        };
        _buttons = down ? _buttons | bit : _buttons & ~bit;
        WritePointerEvent(output, _buttons);
    }

    /// <summary>Wheel movement in notches: each whole notch is a press and release of buttons 4/5 (up/down) or 6/7 (left/right).</summary>
    internal void WriteWheel(WriteBuf output, float deltaX, float deltaY)
    {
        _wheelX += deltaX;
        _wheelY += deltaY;
        for (; _wheelY >= 1; _wheelY--)
        {
            WriteClick(output, 8);
        }

        for (; _wheelY <= -1; _wheelY++)
        {
            WriteClick(output, 16);
        }

        for (; _wheelX <= -1; _wheelX++)
        {
            WriteClick(output, 32);
        }

        for (; _wheelX >= 1; _wheelX--)
        {
            WriteClick(output, 64);
        }
    }

    /// <summary>Touch scrolling in pixels: every <see cref="TouchWheelPixelsPerStep"/> pixels make one wheel notch.</summary>
    internal void WriteTouchWheel(WriteBuf output, float pixelsX, float pixelsY, TouchPhase phase)
    {
        WriteWheel(output, pixelsX / TouchWheelPixelsPerStep, pixelsY / TouchWheelPixelsPerStep);
        if (phase is TouchPhase.Ended or TouchPhase.Cancelled)
        {
            _wheelX = 0;
            _wheelY = 0;
        }
    }

    private void WriteClick(WriteBuf output, int bit)
    {
        WritePointerEvent(output, _buttons | bit);
        WritePointerEvent(output, _buttons);
    }

    private void WritePointerEvent(WriteBuf output, int buttons)
    {
        output.U8(5);
        output.U8(buttons);
        output.U16(_pointerX);
        output.U16(_pointerY);
    }

    /// <summary>ClientCutText carries Latin-1; characters outside it become '?'.</summary>
    internal static void WriteCutText(WriteBuf output, string text)
    {
        var bytes = Encoding.Latin1.GetBytes(text);
        output.U8(6);
        output.Write(stackalloc byte[3]);
        output.U32((uint)bytes.Length);
        output.Write(bytes);
    }

    /// <summary>An extended clipboard message, sent only to a server that announced the extension.</summary>
    internal void WriteExtendedClipboard(WriteBuf output, byte[] payload)
    {
        if (!_serverExtendedClipboard)
        {
            return;
        }

        output.U8(6);
        output.Write(stackalloc byte[3]);
        output.U32((uint)-payload.Length);
        output.Write(payload);
    }

    /// <summary>SetDesktopSize with one screen, to a server that showed it can resize; others get nothing.</summary>
    internal void WriteDesktopSize(WriteBuf output, int width, int height)
    {
        if (!_resizeSupported)
        {
            return;
        }

        var screen = _screens.Count > 0 ? _screens[0] : null;
        output.U8(251);
        output.U8(0);
        output.U16(width);
        output.U16(height);
        output.U8(1);
        output.U8(0);
        output.U32(screen?.Id ?? 0);
        output.U16(0);
        output.U16(0);
        output.U16(width);
        output.U16(height);
        output.U32(screen?.Flags ?? 0);
    }

    private void RequestResizeOnce(WriteBuf output)
    {
        var (width, height) = _requestedSize;
        if (_resizeRequested || !_resizeSupported || width == 0 || height == 0)
        {
            return;
        }

        _resizeRequested = true;
        if (width != _width || height != _height)
        {
            WriteDesktopSize(output, width, height);
        }
    }

    // ── Server messages ──────────────────────────────────────────────────────

    private void Resize(int width, int height)
    {
        _width = width;
        _height = height;
        _framebuffer = new uint[width * height];
        _fullUpdateNeeded = true;
        _events.Enqueue(new SessionEvent(SessionEventEnum.FramebufferResized, new FramebufferSize(width, height)));
    }

    private void ReadServerCutText(byte[] frame)
    {
        var length = S32(frame, 4);
        if (length >= 0)
        {
            var text = Encoding.Latin1.GetString(frame, 8, length);
            _events.Enqueue(new SessionEvent(SessionEventEnum.Clipboard, new Clipboard(text)));
            return;
        }

        var clipboard = new Clipboard(frame.AsSpan(8, -length).ToArray());
        if (clipboard.ExtendedKind == ExtendedClipboardKind.Capabilities)
        {
            _serverExtendedClipboard = true;
        }

        _events.Enqueue(new SessionEvent(SessionEventEnum.Clipboard, clipboard));
    }

    internal static int U16(byte[] b, int offset) => (b[offset] << 8) | b[offset + 1];

    internal static int S32(byte[] b, int offset) => (int)ClientConnector.ReadU32(b, offset);
}
