// Stand-in for Daldevel.IronVnc (not served by NuGet): the FramebufferUpdate rectangle encodings
// this replacement decodes - Raw, CopyRect, RRE, CoRRE, Hextile, Zlib, ZRLE - and the
// pseudo-encodings it asks for (Cursor, PointerPos, DesktopSize, ExtendedDesktopSize, DesktopName,
// LastRect, QEMU's extended key and LED state).
using System.IO.Compression;
using System.Text;

namespace Daldevel.IronVnc;

public sealed partial class Session
{
    private readonly ZlibInput _zlib = new();
    private readonly ZlibInput _zrle = new();

    /// <summary>A FramebufferUpdate's length, or -1 while its rectangles are not all sized yet.</summary>
    private long UpdateLength(byte[] b)
    {
        if (b.Length < 4)
        {
            return -1;
        }

        long offset = 4;
        for (var i = U16(b, 2); i > 0; i--)
        {
            if (offset + 12 > b.Length)
            {
                return -1;
            }

            var at = (int)offset;
            var encoding = S32(b, at + 8);
            offset += 12;
            if (encoding == EncodingId.LastRect)
            {
                break;
            }

            var payload = PayloadLength(b, (int)offset, U16(b, at + 4), U16(b, at + 6), encoding);
            if (payload < 0)
            {
                return -1;
            }

            offset += payload;
        }

        return offset;
    }

    private long PayloadLength(byte[] b, int at, int width, int height, int encoding)
    {
        var bpp = _format.BytesPerPixel;
        bool Has(int count) => at + count <= b.Length;
        return encoding switch
        {
            EncodingId.Raw => (long)width * height * bpp,
            EncodingId.CopyRect => 4,
            EncodingId.RreId => Has(4) ? 4 + bpp + (ClientConnector.ReadU32(b, at) * (long)(bpp + 8)) : -1,
            EncodingId.CoRreId => Has(4) ? 4 + bpp + (ClientConnector.ReadU32(b, at) * (long)(bpp + 4)) : -1,
            EncodingId.HextileId => HextileLength(b, at, width, height),
            EncodingId.ZlibId or EncodingId.ZrleId or EncodingId.DesktopName => Has(4) ? 4 + ClientConnector.ReadU32(b, at) : -1,
            EncodingId.CursorPseudo => ((long)width * height * bpp) + ((width + 7) / 8 * height),
            EncodingId.ExtendedDesktopSize => Has(1) ? 4 + (b[at] * 16) : -1,
            EncodingId.LedState => 1,
            EncodingId.PointerPos or EncodingId.DesktopSize or EncodingId.QemuExtendedKey or EncodingId.QemuPointerMotion => 0,
            _ => throw IronVncException.Protocol($"The server used encoding {encoding}, which was not asked for."),
        };
    }

    /// <summary>Hextile has no length prefix: the tiles' subencoding bytes are walked to size it.</summary>
    private long HextileLength(byte[] b, int at, int width, int height)
    {
        var bpp = _format.BytesPerPixel;
        long p = at;
        for (var ty = 0; ty < height; ty += 16)
        {
            for (var tx = 0; tx < width; tx += 16)
            {
                if (p >= b.Length)
                {
                    return -1;
                }

                int tw = Math.Min(16, width - tx), th = Math.Min(16, height - ty), sub = b[p++];
                if ((sub & 1) != 0)
                {
                    p += tw * th * bpp;
                    continue;
                }

                p += ((sub & 2) != 0 ? bpp : 0) + ((sub & 4) != 0 ? bpp : 0);
                if ((sub & 8) != 0)
                {
                    if (p >= b.Length)
                    {
                        return -1;
                    }

                    p += 1 + (b[p] * ((sub & 16) != 0 ? bpp + 2 : 2));
                }
            }
        }

        return p - at;
    }

    private void ApplyUpdate(byte[] frame)
    {
        var at = 4;
        for (var i = U16(frame, 2); i > 0; i--)
        {
            int x = U16(frame, at), y = U16(frame, at + 2), w = U16(frame, at + 4), h = U16(frame, at + 6);
            var encoding = S32(frame, at + 8);
            at += 12;
            if (encoding == EncodingId.LastRect)
            {
                break;
            }

            var length = (int)PayloadLength(frame, at, w, h, encoding);
            ApplyRect(frame, at, length, x, y, w, h, encoding);
            at += length;
        }
    }

    private void ApplyRect(byte[] d, int at, int length, int x, int y, int w, int h, int encoding)
    {
        var bpp = _format.BytesPerPixel;
        switch (encoding)
        {
            case EncodingId.CursorPseudo:
                SetCursor(d, at, x, y, w, h);
                return;
            case EncodingId.PointerPos:
                (_pointerX, _pointerY) = (x, y);
                _events.Enqueue(new SessionEvent(SessionEventEnum.PointerMoved, new PointerPosition(x, y)));
                return;
            case EncodingId.DesktopSize:
                Resize(w, h);
                return;
            case EncodingId.ExtendedDesktopSize:
                ReadScreens(d, at, x, y, w, h);
                return;
            case EncodingId.DesktopName:
                ServerName = Encoding.UTF8.GetString(d, at + 4, length - 4);
                return;
            case EncodingId.QemuExtendedKey:
                if (!_qemuExtendedKeys)
                {
                    _qemuExtendedKeys = true;
                    _events.Enqueue(new SessionEvent(SessionEventEnum.Extension, new QemuEvent(QemuEventEnum.ExtendedKeysAvailable)));
                }

                return;
            case EncodingId.LedState:
                _events.Enqueue(new SessionEvent(SessionEventEnum.Extension, new QemuEvent(QemuEventEnum.LedStateChange)
                {
                    ScrollLock = (d[at] & 1) != 0,
                    NumLock = (d[at] & 2) != 0,
                    CapsLock = (d[at] & 4) != 0,
                }));
                return;
            case EncodingId.QemuPointerMotion:
                _events.Enqueue(new SessionEvent(SessionEventEnum.Extension, new QemuEvent(QemuEventEnum.PointerMotionModeChanged)
                {
                    PointerMotionMode = x != 0 ? QemuPointerMotionMode.ServerDecides : QemuPointerMotionMode.Relative,
                }));
                return;
        }

        if (x + w > _width || y + h > _height)
        {
            throw IronVncException.Protocol($"A {w}x{h} rectangle at {x},{y} lies outside the {_width}x{_height} framebuffer.");
        }

        switch (encoding)
        {
            case EncodingId.Raw:
                PutPixels(d, at, x, y, w, h);
                break;
            case EncodingId.CopyRect:
                CopyRect(U16(d, at), U16(d, at + 2), x, y, w, h);
                break;
            case EncodingId.RreId:
            case EncodingId.CoRreId:
                var compact = encoding == EncodingId.CoRreId;
                Fill(x, y, w, h, Pixel(d, at + 4));
                var p = at + 4 + bpp;
                for (var n = ClientConnector.ReadU32(d, at); n > 0; n--, p += bpp + (compact ? 4 : 8))
                {
                    var colour = Pixel(d, p);
                    var s = p + bpp;
                    if (compact)
                    {
                        Fill(x + d[s], y + d[s + 1], d[s + 2], d[s + 3], colour);
                    }
                    else
                    {
                        Fill(x + U16(d, s), y + U16(d, s + 2), U16(d, s + 4), U16(d, s + 6), colour);
                    }
                }

                break;
            case EncodingId.HextileId:
                DecodeHextile(d, at, x, y, w, h);
                break;
            case EncodingId.ZlibId:
                var raw = _zlib.Inflate(d, at + 4, length - 4);
                if (raw.Length < w * h * bpp)
                {
                    throw IronVncException.Protocol("A Zlib rectangle holds fewer pixels than its size.");
                }

                PutPixels(raw, 0, x, y, w, h);
                break;
            case EncodingId.ZrleId:
                DecodeZrle(_zrle.Inflate(d, at + 4, length - 4), x, y, w, h);
                break;
        }

        _events.Enqueue(new SessionEvent(SessionEventEnum.FramebufferUpdated, new FramebufferRegion(x, y, w, h)));
    }

    private uint Pixel(byte[] d, int at) => _format.ToBgraValue(_format.ReadPixel(d.AsSpan(at)));

    private void Fill(int x, int y, int w, int h, uint bgra)
    {
        if (x + w > _width || y + h > _height)
        {
            throw IronVncException.Protocol("A subrectangle lies outside the framebuffer.");
        }

        for (var row = y; row < y + h; row++)
        {
            _framebuffer.AsSpan((row * _width) + x, w).Fill(bgra);
        }
    }

    private void PutPixels(byte[] d, int at, int x, int y, int w, int h)
    {
        var bpp = _format.BytesPerPixel;
        for (var row = 0; row < h; row++)
        {
            var target = _framebuffer.AsSpan(((y + row) * _width) + x, w);
            var source = d.AsSpan(at + (row * w * bpp), w * bpp);
            for (var col = 0; col < w; col++)
            {
                target[col] = _format.IsBgrx
                    ? BitConverter.ToUInt32(source.Slice(col * 4, 4)) | 0xFF000000
                    : _format.ToBgraValue(_format.ReadPixel(source[(col * bpp)..]));
            }
        }
    }

    private void CopyRect(int sourceX, int sourceY, int x, int y, int w, int h)
    {
        if (sourceX + w > _width || sourceY + h > _height)
        {
            throw IronVncException.Protocol("A CopyRect source lies outside the framebuffer.");
        }

        var copy = new uint[w * h];
        for (var row = 0; row < h; row++)
        {
            _framebuffer.AsSpan(((sourceY + row) * _width) + sourceX, w).CopyTo(copy.AsSpan(row * w));
        }

        for (var row = 0; row < h; row++)
        {
            copy.AsSpan(row * w, w).CopyTo(_framebuffer.AsSpan(((y + row) * _width) + x));
        }
    }

    private void DecodeHextile(byte[] d, int p, int x, int y, int w, int h)
    {
        var bpp = _format.BytesPerPixel;
        uint background = 0, foreground = 0;
        for (var ty = 0; ty < h; ty += 16)
        {
            for (var tx = 0; tx < w; tx += 16)
            {
                int tw = Math.Min(16, w - tx), th = Math.Min(16, h - ty), sub = d[p++];
                if ((sub & 1) != 0)
                {
                    PutPixels(d, p, x + tx, y + ty, tw, th);
                    p += tw * th * bpp;
                    continue;
                }

                if ((sub & 2) != 0)
                {
                    background = Pixel(d, p);
                    p += bpp;
                }

                Fill(x + tx, y + ty, tw, th, background);
                if ((sub & 4) != 0)
                {
                    foreground = Pixel(d, p);
                    p += bpp;
                }

                if ((sub & 8) == 0)
                {
                    continue;
                }

                for (int n = d[p++]; n > 0; n--)
                {
                    var colour = foreground;
                    if ((sub & 16) != 0)
                    {
                        colour = Pixel(d, p);
                        p += bpp;
                    }

                    int position = d[p++], size = d[p++];
                    Fill(x + tx + (position >> 4), y + ty + (position & 15), (size >> 4) + 1, (size & 15) + 1, colour);
                }
            }
        }
    }

    private void DecodeZrle(byte[] z, int x, int y, int w, int h)
    {
        var cpixel = _format.CompressedPixelBytes;
        var p = 0;
        uint Next()
        {
            var value = _format.ToBgraValue(_format.ReadCompressedPixel(z.AsSpan(p, cpixel)));
            p += cpixel;
            return value;
        }

        int RunLength()
        {
            var run = 1;
            int b;
            do
            {
                b = z[p++];
                run += b;
            }
            while (b == 255);
            return run;
        }

        var tile = new uint[64 * 64];
        var palette = new uint[128];
        for (var ty = 0; ty < h; ty += 64)
        {
            for (var tx = 0; tx < w; tx += 64)
            {
                int tw = Math.Min(64, w - tx), th = Math.Min(64, h - ty), count = tw * th, sub = z[p++];
                if (sub == 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        tile[i] = Next();
                    }
                }
                else if (sub == 1)
                {
                    tile.AsSpan(0, count).Fill(Next());
                }
                else if (sub <= 16)
                {
                    for (var i = 0; i < sub; i++)
                    {
                        palette[i] = Next();
                    }

                    var bits = sub == 2 ? 1 : sub <= 4 ? 2 : 4;
                    for (var row = 0; row < th; row++, p += ((tw * bits) + 7) / 8)
                    {
                        for (var col = 0; col < tw; col++)
                        {
                            var bit = col * bits;
                            tile[(row * tw) + col] = palette[(z[p + (bit / 8)] >> (8 - bits - (bit % 8))) & ((1 << bits) - 1)];
                        }
                    }
                }
                else if (sub == 128 || sub >= 130)
                {
                    for (var i = 0; i < sub - 128; i++)
                    {
                        palette[i] = Next();
                    }

                    for (var i = 0; i < count;)
                    {
                        uint colour;
                        var run = 1;
                        if (sub == 128)
                        {
                            colour = Next();
                            run = RunLength();
                        }
                        else
                        {
                            int index = z[p++];
                            colour = palette[index & 127];
                            if ((index & 128) != 0)
                            {
                                run = RunLength();
                            }
                        }

                        tile.AsSpan(i, Math.Min(run, count - i)).Fill(colour);
                        i += run;
                    }
                }
                else
                {
                    throw IronVncException.Protocol($"Unknown ZRLE subencoding {sub}.");
                }

                for (var row = 0; row < th; row++)
                {
                    tile.AsSpan(row * tw, tw).CopyTo(_framebuffer.AsSpan(((y + ty + row) * _width) + x + tx));
                }
            }
        }
    }

    /// <summary>The Cursor pseudo-encoding: the shape's pixels, then a one-bit-per-pixel mask of the opaque ones.</summary>
    private void SetCursor(byte[] d, int at, int hotspotX, int hotspotY, int w, int h)
    {
        if (w == 0 || h == 0)
        {
            _pointerIcon = null;
            _events.Enqueue(new SessionEvent(SessionEventEnum.PointerHidden));
            return;
        }

        var bpp = _format.BytesPerPixel;
        var mask = at + (w * h * bpp);
        var rgba = new byte[w * h * 4];
        Span<byte> bgra = stackalloc byte[4];
        for (var i = 0; i < w * h; i++)
        {
            int row = i / w, col = i % w;
            _format.ToBgra(_format.ReadPixel(d.AsSpan(at + (i * bpp))), bgra);
            rgba[i * 4] = bgra[2];
            rgba[(i * 4) + 1] = bgra[1];
            rgba[(i * 4) + 2] = bgra[0];
            rgba[(i * 4) + 3] = (d[mask + (row * ((w + 7) / 8)) + (col / 8)] & (0x80 >> (col % 8))) != 0 ? (byte)255 : (byte)0;
        }

        _pointerIcon = new PointerIcon(w, h, hotspotX, hotspotY, rgba);
        _events.Enqueue(new SessionEvent(SessionEventEnum.PointerIconUpdated));
    }

    /// <summary>ExtendedDesktopSize: x is why the layout changed, y whether a resize request succeeded.</summary>
    private void ReadScreens(byte[] d, int at, int reason, int status, int w, int h)
    {
        if (!_resizeSupported)
        {
            _resizeSupported = true;
            _events.Enqueue(new SessionEvent(SessionEventEnum.FramebufferSetResizing, true));
        }

        if (status != 0)
        {
            return;
        }

        var screens = new List<Display>();
        for (int i = 0, p = at + 4; i < d[at]; i++, p += 16)
        {
            screens.Add(new Display(ClientConnector.ReadU32(d, p), U16(d, p + 8), U16(d, p + 10), ClientConnector.ReadU32(d, p + 12)));
        }

        _screens = screens;
        if (w != _width || h != _height)
        {
            Resize(w, h);
        }
    }

    /// <summary>
    /// One zlib stream that lasts the whole connection: each rectangle adds its compressed bytes,
    /// and everything they inflate to is its data.
    /// </summary>
    private sealed class ZlibInput
    {
        private readonly FeedStream _feed = new();
        private ZLibStream _inflater;

        public byte[] Inflate(byte[] source, int offset, int count)
        {
            _feed.Append(source.AsSpan(offset, count));
            _inflater ??= new ZLibStream(_feed, CompressionMode.Decompress, leaveOpen: true);
            using var output = new MemoryStream();
            var buffer = new byte[64 * 1024];
            int read;
            while ((read = _inflater.Read(buffer)) > 0)
            {
                output.Write(buffer, 0, read);
            }

            return output.ToArray();
        }
    }

    /// <summary>A stream that hands out the bytes appended to it and reports its end whenever it runs dry.</summary>
    private sealed class FeedStream : Stream
    {
        private byte[] _data = new byte[64 * 1024];
        private int _start;
        private int _end;

        public void Append(ReadOnlySpan<byte> bytes)
        {
            if (_data.Length - _end < bytes.Length)
            {
                var data = new byte[Math.Max(_data.Length, (_end - _start + bytes.Length) * 2)];
                _data.AsSpan(_start, _end - _start).CopyTo(data);
                (_data, _end, _start) = (data, _end - _start, 0);
            }

            bytes.CopyTo(_data.AsSpan(_end));
            _end += bytes.Length;
        }

        public override int Read(byte[] buffer, int offset, int count) => Read(buffer.AsSpan(offset, count));

        public override int Read(Span<byte> buffer)
        {
            var count = Math.Min(buffer.Length, _end - _start);
            _data.AsSpan(_start, count).CopyTo(buffer);
            _start += count;
            return count;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
