// Stand-in for Daldevel.IronVnc (not served by NuGet): how a session is configured once the
// handshake is done - presets, encodings, the pixel format asked of the server.
namespace Daldevel.IronVnc;

/// <summary>An RFB encoding number. Encodings this replacement cannot decode are refused here.</summary>
public sealed class EncodingId
{
    internal const int Raw = 0, CopyRect = 1, RreId = 2, CoRreId = 4, HextileId = 5, ZlibId = 6, ZrleId = 16;
    internal const int CursorPseudo = -239, DesktopSize = -223, LastRect = -224, PointerPos = -232,
        ExtendedDesktopSize = -308, DesktopName = -307, QemuPointerMotion = -257, QemuExtendedKey = -258,
        LedState = -261, ExtendedClipboard = unchecked((int)0xC0A1E5CE);

    private EncodingId(int value) => Value = value;

    internal int Value { get; }

    public static EncodingId RawEncoding() => new(Raw);
    public static EncodingId Rre() => new(RreId);
    public static EncodingId CoRre() => new(CoRreId);
    public static EncodingId Hextile() => new(HextileId);
    public static EncodingId Zlib() => new(ZlibId);
    public static EncodingId Zrle() => new(ZrleId);
    public static EncodingId Tight() => throw Unsupported("Tight");
    public static EncodingId TightPng() => throw Unsupported("TightPNG");
    public static EncodingId ArdAvc() => throw Unsupported("Apple AVC");
    public static EncodingId ArdMvs() => throw Unsupported("Apple MVS");
    public static EncodingId ZlibThousands() => throw Unsupported("Apple MVS thousands");
    public static EncodingId Zlib16gray() => throw Unsupported("Apple MVS 16-grey");
    public static EncodingId ZlibHalftone() => throw Unsupported("Apple MVS halftone");

    private static NotSupportedException Unsupported(string name) => new($"The {name} encoding is not implemented.");
}

/// <summary>The caller's encoding choices: preferred encodings first, and optional extensions.</summary>
public sealed class EncodingSelection
{
    private EncodingSelection()
    {
    }

    internal List<int> Preferred { get; } = new();

    public static EncodingSelection New() => new();

    public void AddEncoding(EncodingId encoding) => Preferred.Add(encoding.Value);

    /// <summary>Ask for the server-drawn cursor shape (the Cursor pseudo-encoding).</summary>
    public bool Cursor { get; set; } = true;

    public bool Qemu { get; set; }

    public bool Vmware { get; set; }

    public bool ArdAvc { get; set; }

    /// <summary>JPEG quality level 0..9 (pseudo-encodings -32..-23).</summary>
    public byte? JpegQuality { get; set; }

    /// <summary>Compression level 0..9 (pseudo-encodings -256..-247).</summary>
    public byte? CompressionLevel { get; set; }
}

/// <summary>A named bundle of protocol features applied to a session being built.</summary>
public sealed class Preset
{
    private readonly Action<SessionBuilder> _apply;

    private Preset(Action<SessionBuilder> apply) => _apply = apply;

    internal void Apply(SessionBuilder builder) => _apply(builder);

    /// <summary>The encodings RFC 6143 defines: Raw, CopyRect, RRE, Hextile, ZRLE, Cursor, DesktopSize.</summary>
    public static Preset NewRfc6143() => new(b => b.Rfc6143 = true);

    /// <summary>Common extensions: CoRRE, Zlib, LastRect, ExtendedDesktopSize, PointerPos, DesktopName, extended clipboard.</summary>
    public static Preset NewRfbext() => new(b => b.Rfbext = true);

    /// <summary>QEMU's extended key events, keyboard LED state and pointer motion mode.</summary>
    public static Preset NewQemu() => new(b => b.Qemu = true);

    public static Preset NewTight(ServerInit serverInit, object options) => throw Unsupported("TightVNC extensions");
    public static Preset NewUltra() => throw Unsupported("UltraVNC extensions");
    public static Preset NewVmrc() => throw Unsupported("VMware extensions");
    public static Preset NewArdNegotiated(ArdConnectionResult result) => throw Unsupported("Apple Remote Desktop");
    public static Preset NewArdAvc(object options) => throw Unsupported("Apple Remote Desktop AVC");
    public static Preset NewIdrac(byte[] key, bool requestSharedSession, IDracAccessMode sharingApproval) => throw Unsupported("Dell iDRAC");
    public static Preset NewIdracWithManualSharingApproval(byte[] key, bool requestSharedSession) => throw Unsupported("Dell iDRAC");

    private static NotSupportedException Unsupported(string name) => new($"{name} are not implemented.");
}

public sealed class MustPoll
{
    internal MustPoll()
    {
    }
}

public sealed class ReadyToProcess
{
    internal ReadyToProcess()
    {
    }
}

public sealed class BuildResult
{
    private MustPoll _mustPoll;
    private Session _session;

    internal BuildResult(Session session)
    {
        _session = session;
        _mustPoll = new MustPoll();
    }

    public MustPoll TakeMustPoll() => Interlocked.Exchange(ref _mustPoll, null);

    public Session TakeSession() => Interlocked.Exchange(ref _session, null);
}

public sealed class SessionBuilder
{
    private SessionBuilder(ServerInit serverInit) => ServerInit = serverInit;

    internal ServerInit ServerInit { get; }
    internal bool Rfc6143 { get; set; }
    internal bool Rfbext { get; set; }
    internal bool Qemu { get; set; }
    internal EncodingSelection Selection { get; private set; }
    internal RfbPixelFormat PixelFormat { get; private set; }
    internal bool SkipInitialUpdate { get; private set; }
    internal (int Width, int Height) DesktopSize { get; private set; }

    public static SessionBuilder New(ServerInit serverInit) => new(serverInit ?? throw new ArgumentNullException(nameof(serverInit)));

    public void WithPreset(Preset preset) => preset.Apply(this);

    public void WithEncodingSelection(EncodingSelection selection, ProtocolVersion version)
    {
        if (selection.Vmware)
        {
            throw new NotSupportedException("VMware extensions are not implemented.");
        }

        Selection = selection;
    }

    /// <summary>
    /// The desktop size to ask the server for, once it shows it can resize (ExtendedDesktopSize). The
    /// display-mode flags mean something to UltraVNC servers only, whose extensions are not implemented.
    /// </summary>
    public void WithDesktopSize(ushort width, ushort height, uint ultraDisplayFlags) => DesktopSize = (width, height);

    public void SkipInitialFramebufferUpdate() => SkipInitialUpdate = true;

    /// <summary>The pixel format the server is asked to send (SetPixelFormat); true colour only.</summary>
    public void WithSourcePixelFormat(byte bitsPerPixel, byte depth, bool bigEndian, bool trueColour,
        ushort redMax, ushort greenMax, ushort blueMax, byte redShift, byte greenShift, byte blueShift)
    {
        if (!trueColour || bitsPerPixel is not (8 or 16 or 32))
        {
            throw new NotSupportedException("Only true-colour pixel formats of 8, 16 or 32 bits are implemented.");
        }

        PixelFormat = new RfbPixelFormat
        {
            BitsPerPixel = bitsPerPixel, Depth = depth, BigEndian = bigEndian, TrueColour = true,
            RedMax = redMax, GreenMax = greenMax, BlueMax = blueMax,
            RedShift = redShift, GreenShift = greenShift, BlueShift = blueShift,
        };
    }

    public BuildResult Build() => new(new Session(this));

    public static uint UltraDisplayModeDisplay() => 0;
    public static uint UltraDisplayModeVirtual() => 1;
    public static uint UltraDisplayModeExtend() => 2;
    public static uint UltraDisplayModeExtendOnly() => 4;

    /// <summary>The SetEncodings list: preferred encodings, the decoders in order of efficiency, then pseudo-encodings.</summary>
    internal List<int> Encodings()
    {
        var list = new List<int>(Selection?.Preferred ?? new List<int>());
        void Add(bool when, params int[] encodings)
        {
            foreach (var encoding in encodings)
            {
                if (when && !list.Contains(encoding))
                {
                    list.Add(encoding);
                }
            }
        }

        Add(Rfc6143, EncodingId.CopyRect, EncodingId.ZrleId, EncodingId.HextileId);
        Add(Rfbext, EncodingId.ZlibId, EncodingId.CoRreId);
        Add(Rfc6143, EncodingId.RreId);
        Add(true, EncodingId.Raw);
        Add(Rfc6143 && (Selection?.Cursor ?? true), EncodingId.CursorPseudo);
        Add(Rfc6143, EncodingId.DesktopSize);
        Add(Rfbext, EncodingId.LastRect, EncodingId.ExtendedDesktopSize, EncodingId.PointerPos, EncodingId.DesktopName,
            EncodingId.ExtendedClipboard);
        Add(Qemu || Selection?.Qemu == true, EncodingId.QemuExtendedKey, EncodingId.LedState, EncodingId.QemuPointerMotion);
        Add(Selection?.JpegQuality is not null, -32 + (Selection?.JpegQuality ?? 0));
        Add(Selection?.CompressionLevel is not null, -256 + (Selection?.CompressionLevel ?? 0));
        return list;
    }
}
