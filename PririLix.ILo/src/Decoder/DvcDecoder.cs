using System.Buffers.Binary;
using System.Text;

namespace PririLix.ILo.Decoder
{
    /// <summary>
    /// Decodes the video channel into <see cref="ScreenBuffer"/> and raises the matching events.
    /// Each message holds whole records, each an opcode byte and its body:
    /// <list type="bullet">
    /// <item>0x01 mode: width and height as little-endian 16-bit values.</item>
    /// <item>0x02 block: column and row of a 16 x 16 block as 16-bit values, then runs of a count
    /// byte (pixels less one) and an RGB555 colour as a 16-bit value, covering the block's 256 pixels
    /// row by row. The part of an edge block outside the screen is dropped.</item>
    /// <item>0x03 end of frame.</item>
    /// <item>0x04 no video.</item>
    /// <item>0x05 status text and 0x06 replacement screen text: a length byte and UTF-8.</item>
    /// </list>
    /// A malformed record drops the rest of its message and asks for a resync.
    /// </summary>
    internal class DvcDecoder
    {
        private const int BlockSize = 16;
        private const int MaxDimension = 4096;
        private const int OpaqueBlack = unchecked((int)0xFF000000);
        private readonly Action<string>? log;
        private int width;
        private int height;

        public DvcDecoder(Action<string>? log)
        {
            this.log = log;
        }

        /// <summary>A frame is complete.</summary>
        public event EventHandler? OnInvalidateScreen;
        /// <summary>The video mode changed; <see cref="ScreenBuffer"/> already has the new size.</summary>
        public event EventHandler<(int Width, int Height)>? OnSetScreenDimensions;
        /// <summary>The host sends no video.</summary>
        public event EventHandler? OnNoVideo;
        /// <summary>The stream could not be decoded; the server should resend mode and frame.</summary>
        public event EventHandler? OnRequestResync;
        /// <summary>Console status text.</summary>
        public event EventHandler<string>? OnSetStatus;
        /// <summary>Text the server shows in place of the screen.</summary>
        public event EventHandler<string>? OnReplaceScreen;
        /// <summary>The host's video mode cannot be shown.</summary>
        public event EventHandler? OnUnsupportedVideoMode;

        /// <summary>
        /// The screen, one opaque pixel per int (0xAABBGGRR, so its little-endian bytes are
        /// R, G, B, A); null until the first mode.
        /// </summary>
        public int[]? ScreenBuffer { get; private set; }

        /// <summary>Decodes one video message.</summary>
        public void Process(ReadOnlySpan<byte> message)
        {
            try
            {
                while (!message.IsEmpty)
                {
                    var opcode = message[0];
                    message = message[1..];
                    switch (opcode)
                    {
                        case 0x01:
                            SetMode(BinaryPrimitives.ReadUInt16LittleEndian(Take(ref message, 2)), BinaryPrimitives.ReadUInt16LittleEndian(Take(ref message, 2)));
                            break;
                        case 0x02:
                            DecodeBlock(ref message);
                            break;
                        case 0x03:
                            OnInvalidateScreen?.Invoke(this, EventArgs.Empty);
                            break;
                        case 0x04:
                            OnNoVideo?.Invoke(this, EventArgs.Empty);
                            break;
                        case 0x05:
                            OnSetStatus?.Invoke(this, TakeText(ref message));
                            break;
                        case 0x06:
                            OnReplaceScreen?.Invoke(this, TakeText(ref message));
                            break;
                        default:
                            throw new DvcDecoderException($"unknown video record 0x{opcode:X2}");
                    }
                }
            }
            catch (DvcDecoderException ex)
            {
                log?.Invoke($"video decode failed: {ex.Message}");
                OnRequestResync?.Invoke(this, EventArgs.Empty);
            }
        }

        private void SetMode(int newWidth, int newHeight)
        {
            if (newWidth is <= 0 or > MaxDimension || newHeight is <= 0 or > MaxDimension)
            {
                OnUnsupportedVideoMode?.Invoke(this, EventArgs.Empty);
                return;
            }

            width = newWidth;
            height = newHeight;
            var buffer = new int[width * height];
            Array.Fill(buffer, OpaqueBlack);
            ScreenBuffer = buffer;
            OnSetScreenDimensions?.Invoke(this, (width, height));
        }

        private void DecodeBlock(ref ReadOnlySpan<byte> message)
        {
            var left = BinaryPrimitives.ReadUInt16LittleEndian(Take(ref message, 2)) * BlockSize;
            var top = BinaryPrimitives.ReadUInt16LittleEndian(Take(ref message, 2)) * BlockSize;
            var buffer = ScreenBuffer ?? throw new DvcDecoderException("video block before any mode");
            if (left >= width || top >= height)
            {
                throw new DvcDecoderException($"video block at ({left}, {top}) outside {width} x {height}");
            }

            for (var index = 0; index < BlockSize * BlockSize;)
            {
                var run = Take(ref message, 3);
                var end = index + run[0] + 1;
                if (end > BlockSize * BlockSize)
                {
                    throw new DvcDecoderException("video run past the end of its block");
                }

                var pixel = ToPixel(BinaryPrimitives.ReadUInt16LittleEndian(run[1..]));
                for (; index < end; index++)
                {
                    var x = left + (index % BlockSize);
                    var y = top + (index / BlockSize);
                    if (x < width && y < height)
                    {
                        buffer[(y * width) + x] = pixel;
                    }
                }
            }
        }

        /// <summary>RGB555 widened to eight bits a channel, as an opaque 0xAABBGGRR pixel.</summary>
        private static int ToPixel(ushort color)
        {
            static int Widen(int five) => (five << 3) | (five >> 2);
            return OpaqueBlack
                | (Widen(color & 0x1F) << 16)
                | (Widen((color >> 5) & 0x1F) << 8)
                | Widen((color >> 10) & 0x1F);
        }

        private static string TakeText(ref ReadOnlySpan<byte> message)
        {
            var length = Take(ref message, 1)[0];
            return Encoding.UTF8.GetString(Take(ref message, length));
        }

        private static ReadOnlySpan<byte> Take(ref ReadOnlySpan<byte> message, int count)
        {
            if (message.Length < count)
            {
                throw new DvcDecoderException("video record cut short");
            }

            var taken = message[..count];
            message = message[count..];
            return taken;
        }
    }
}
