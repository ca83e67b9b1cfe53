// Stand-in for Daldevel.IronVnc (not served by NuGet): clipboard messages - the legacy Latin-1
// ServerCutText/ClientCutText and the extended clipboard (pseudo-encoding 0xC0A1E5CE), whose
// messages carry a flags word of formats (low bits) and one action (bits 24-28).
using System.Buffers.Binary;
using System.IO.Compression;

namespace Daldevel.IronVnc;

public enum ClipboardKind
{
    Plain,
    Extended,
}

public enum ExtendedClipboardKind
{
    Capabilities,
    RequestReceived,
    PeekReceived,
    FormatsAnnounced,
    DataReceived,
}

/// <summary>Extended clipboard formats, as their flag bits.</summary>
public enum ClipboardFormat : uint
{
    Text = 1 << 0,
    Rtf = 1 << 1,
    Html = 1 << 2,
    Bitmap = 1 << 3,
}

/// <summary>Extended clipboard actions, as their flag bits.</summary>
public enum ClipboardAction : uint
{
    Caps = 1 << 24,
    Request = 1 << 25,
    Peek = 1 << 26,
    Notify = 1 << 27,
    Provide = 1 << 28,
}

/// <summary>One clipboard message from the server.</summary>
public sealed class Clipboard
{
    private const uint FormatMask = 0xFFFF;
    private readonly uint _flags;
    private readonly byte[] _payload;

    internal Clipboard(string text)
    {
        Kind = ClipboardKind.Plain;
        Text = text;
    }

    internal Clipboard(byte[] message)
    {
        if (message.Length < 4)
        {
            throw IronVncException.Protocol("An extended clipboard message is shorter than its flags.");
        }

        Kind = ClipboardKind.Extended;
        _flags = BinaryPrimitives.ReadUInt32BigEndian(message);
        _payload = message[4..];
        ExtendedKind = Has(ClipboardAction.Caps) ? ExtendedClipboardKind.Capabilities
            : Has(ClipboardAction.Request) ? ExtendedClipboardKind.RequestReceived
            : Has(ClipboardAction.Peek) ? ExtendedClipboardKind.PeekReceived
            : Has(ClipboardAction.Notify) ? ExtendedClipboardKind.FormatsAnnounced
            : Has(ClipboardAction.Provide) ? ExtendedClipboardKind.DataReceived
            : throw IronVncException.Protocol("An extended clipboard message names no action.");
    }

    public ClipboardKind Kind { get; }

    /// <summary>The text of a plain (Latin-1) message.</summary>
    public string Text { get; }

    public ExtendedClipboardKind? ExtendedKind { get; }

    public bool? HasExtendedFormat(ClipboardFormat format) => Kind == ClipboardKind.Extended ? (_flags & (uint)format) != 0 : null;

    public bool? HasExtendedAction(ClipboardAction action) => Kind == ClipboardKind.Extended ? Has(action) : null;

    /// <summary>The largest unsolicited payload of a format, from a Caps message (sizes follow in format-bit order).</summary>
    public uint? GetExtendedFormatMaxSize(ClipboardFormat format)
    {
        if (ExtendedKind != ExtendedClipboardKind.Capabilities || (_flags & (uint)format) == 0)
        {
            return null;
        }

        var index = System.Numerics.BitOperations.PopCount(_flags & FormatMask & ((uint)format - 1));
        return _payload.Length >= (index + 1) * 4 ? BinaryPrimitives.ReadUInt32BigEndian(_payload.AsSpan(index * 4)) : null;
    }

    /// <summary>Inflates a Provide: one zlib stream of a length-prefixed payload per format, in format-bit order.</summary>
    public ClipboardProvide DecodeExtendedProvide()
    {
        if (ExtendedKind != ExtendedClipboardKind.DataReceived)
        {
            throw new InvalidOperationException("This clipboard message provides no data.");
        }

        var provide = ClipboardProvide.New();
        using var inflater = new ZLibStream(new MemoryStream(_payload), CompressionMode.Decompress);
        Span<byte> size = stackalloc byte[4];
        for (var bit = 1u; bit <= FormatMask; bit <<= 1)
        {
            if ((_flags & bit) == 0)
            {
                continue;
            }

            inflater.ReadExactly(size);
            var data = new byte[BinaryPrimitives.ReadUInt32BigEndian(size)];
            inflater.ReadExactly(data);
            provide.SetFormatData((ClipboardFormat)bit, data);
        }

        return provide;
    }

    private bool Has(ClipboardAction action) => (_flags & (uint)action) != 0;
}

/// <summary>Formats with their data, received or to be sent in a Provide.</summary>
public sealed class ClipboardProvide : IDisposable
{
    private readonly SortedDictionary<uint, byte[]> _data = new();

    private ClipboardProvide()
    {
    }

    public static ClipboardProvide New() => new();

    public void SetFormatData(ClipboardFormat format, byte[] data) => _data[(uint)format] = data ?? Array.Empty<byte>();

    public bool HasFormat(ClipboardFormat format) => _data.ContainsKey((uint)format);

    public uint DataLen(ClipboardFormat format) => (uint)_data[(uint)format].Length;

    public void CopyData(ClipboardFormat format, byte[] target) => _data[(uint)format].CopyTo(target, 0);

    internal byte[] Encode()
    {
        var compressed = new MemoryStream();
        using (var deflater = new ZLibStream(compressed, CompressionLevel.Optimal, leaveOpen: true))
        {
            Span<byte> size = stackalloc byte[4];
            foreach (var data in _data.Values)
            {
                BinaryPrimitives.WriteUInt32BigEndian(size, (uint)data.Length);
                deflater.Write(size);
                deflater.Write(data);
            }
        }

        return ClipboardMessage((uint)ClipboardAction.Provide | _data.Keys.Aggregate(0u, (all, f) => all | f), compressed.ToArray());
    }

    internal static byte[] ClipboardMessage(uint flags, byte[] body)
    {
        var message = new byte[4 + body.Length];
        BinaryPrimitives.WriteUInt32BigEndian(message, flags);
        body.CopyTo(message, 4);
        return message;
    }

    public void Dispose()
    {
    }
}

public sealed class ClipboardFormatSet
{
    private ClipboardFormatSet()
    {
    }

    internal uint Flags { get; private set; }

    public static ClipboardFormatSet New() => new();

    public void Add(ClipboardFormat format) => Flags |= (uint)format;
}

/// <summary>The client's extended clipboard capabilities: formats with their size limits, and actions.</summary>
public sealed class ClipboardCapabilities
{
    private readonly SortedDictionary<uint, uint> _formats = new();
    private uint _actions;

    private ClipboardCapabilities()
    {
    }

    public static ClipboardCapabilities New() => new();

    public void SetFormat(ClipboardFormat format, uint maxSize) => _formats[(uint)format] = maxSize;

    public void AddAction(ClipboardAction action) => _actions |= (uint)action;

    internal byte[] Encode()
    {
        var sizes = new byte[_formats.Count * 4];
        var i = 0;
        foreach (var size in _formats.Values)
        {
            BinaryPrimitives.WriteUInt32BigEndian(sizes.AsSpan(i++ * 4), size);
        }

        return ClipboardProvide.ClipboardMessage(_actions | (uint)ClipboardAction.Caps | _formats.Keys.Aggregate(0u, (all, f) => all | f), sizes);
    }
}
