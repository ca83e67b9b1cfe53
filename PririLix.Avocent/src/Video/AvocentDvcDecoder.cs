/*
 * Decodes one assembled DVC compressed frame into an AvocentVideoModel, writing pixels at the
 * model's cursor. The top three bits of each byte pick a command. 0x00, 0x20 and 0x40 start
 * advance, fill and copy-row runs, whose length may spread over later bytes with the same top
 * bits. 0x60 starts a two-color pattern, and any byte with the high bit set is a direct pixel. A
 * run is held as a PendingAction and executed only when a byte with other top bits arrives or the
 * data ends, so the model always receives whole runs.
 */
using PririLix.Avocent.Protocol;

namespace PririLix.Avocent.Video;

internal sealed class AvocentDvcDecoder
{
    /// <summary>
    /// Top three bits of every command byte; run commands carry count chunks in the low five bits,
    /// and direct pixels use the low seven bits.
    /// </summary>
    private const byte PixelActionMask = 0xE0;
    private const byte AdvanceAction = 0x00;
    private const byte FillAction = 0x20;
    private const byte CopyAction = 0x40;
    private const byte TwoColorAction = 0x60;
    /// <summary>
    /// Seven 5-bit chunks span 35 bits, more than the 32-bit Count holds, so AppendCountChunk
    /// rejects the excess.
    /// </summary>
    private const int MaxCountChunks = 7;

    /// <summary>
    /// Returns true when the cursor moved at all, by stored or advanced pixels, and throws
    /// AvocentProtocolException on malformed, overlong or truncated data. The model must already
    /// have been begun for this frame.
    /// </summary>
    internal bool Decode(ReadOnlySpan<byte> compressedData, AvocentVideoModel model, AvocentDvcMode mode)
    {
        var pendingAction = default(PendingAction);
        var hasPendingAction = false;
        var offset = 0;

        while (offset < compressedData.Length)
        {
            // A byte that arrives after the cursor has covered every pixel is an error rather than
            // being ignored.
            if (model.Position >= model.PixelCount)
            {
                throw new AvocentProtocolException(AvocentProtocolError.DvcTrailingCommands, "DVC command stream continued after reaching the active pixel limit");
            }

            var piece = compressedData[offset++];
            var continueParsingCurrentPiece = false;
            // The flag turns true once this byte is consumed; after a pending run of another
            // action is flushed it stays false, so the same byte is examined again as a new
            // command.
            while (!continueParsingCurrentPiece)
            {
                var action = (byte)(piece & PixelActionMask);
                if (hasPendingAction)
                {
                    // Matching top bits extend the count: bytes 0x23 then 0x21 give a fill with
                    // count 3 | (1 << 5) = 35.
                    if (action == pendingAction.Action)
                    {
                        AppendCountChunk(ref pendingAction, piece);
                        continueParsingCurrentPiece = true;
                    }
                    else
                    {
                        ExecutePendingAction(model, mode, pendingAction);
                        hasPendingAction = false;
                        pendingAction = default;
                    }
                }
                else
                {
                    switch (action)
                    {
                        case AdvanceAction or FillAction or CopyAction:
                            pendingAction = new PendingAction(action, (uint)(piece & ~PixelActionMask), 1);
                            hasPendingAction = true;
                            continueParsingCurrentPiece = true;
                            break;
                        case TwoColorAction:
                            DecodeTwoColorSequence(piece, compressedData, ref offset, model);
                            continueParsingCurrentPiece = true;
                            break;
                        // Top bits 0x80, 0xA0, 0xC0 and 0xE0 all land here, because a set high bit
                        // marks a direct pixel.
                        default:
                            DecodeDirectPixel(piece, compressedData, ref offset, model, mode);
                            continueParsingCurrentPiece = true;
                            break;
                    }
                }
            }
        }

        // A run at the very end of the data has no following byte to flush it.
        if (hasPendingAction)
        {
            ExecutePendingAction(model, mode, pendingAction);
        }

        return model.Position > 0;
    }

    private static void AppendCountChunk(ref PendingAction pendingAction, byte piece)
    {
        if (pendingAction.ChunkCount >= MaxCountChunks)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcCountChunkLimitExceeded, "DVC run action exceeded the 7-chunk base-32 count limit");
        }

        // Chunks are little-endian base 32: the constructor takes bits 0-4 from the first byte,
        // the next byte supplies bits 5-9, and so on.
        var shift = pendingAction.ChunkCount * 5;
        var chunk = (uint)(piece & 31);
        // The seventh chunk lands at bit 30, where only its low two bits fit in 32 bits; any of
        // bits 2-4 (mask 28) would be lost.
        if (shift == 30 && (chunk & 28) != 0)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcCountOverflow, "DVC run action count contains non-representable high bits");
        }

        pendingAction.Count |= chunk << shift;
        pendingAction.ChunkCount++;
    }

    private static void ExecutePendingAction(AvocentVideoModel model, AvocentDvcMode mode, PendingAction pendingAction)
    {
        var count = (ulong)pendingAction.Count;
        // In one-byte mode a run covers its count plus two, so a count of 3 writes 5 pixels.
        if (mode.DirectPixelByteCount == 1)
        {
            count += 2;
        }

        if (count > int.MaxValue)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcCountOverflow, "DVC run action count exceeded Int32 range");
        }

        // Checked before acting, so an oversized run fails without touching the model.
        if (count > (ulong)model.RemainingPixels)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcRunExceedsFrame, "DVC run action exceeds the remaining active pixels");
        }

        var runLength = (int)count;
        switch (pendingAction.Action)
        {
            case AdvanceAction:
                model.Advance(runLength);
                break;
            case FillAction:
                model.FillPrevious(runLength);
                break;
            case CopyAction:
                model.CopyPreviousRow(runLength);
                break;
            default:
                throw new AvocentProtocolException(AvocentProtocolError.DvcInvalidAction, $"unknown DVC run action 0x{pendingAction.Action:X2}");
        }
    }

    private static void DecodeDirectPixel(byte piece, ReadOnlySpan<byte> compressedData, ref int offset, AvocentVideoModel model, AvocentDvcMode mode)
    {
        // The low seven bits of the command byte are the most significant bits of the pixel value.
        var rawPixel = (uint)(piece & 0x7F);
        switch (mode.DirectPixelByteCount)
        {
            case 1:
            {
                uint xrgbPixel;
                if (mode.IsColor)
                {
                    xrgbPixel = AvocentDvcPalette.Lookup((byte)rawPixel);
                }
                else
                {
                    // Gray mode doubles the 7-bit level into one byte and repeats it in all three
                    // channels with opaque alpha: raw 0x40 gives 0xFF808080.
                    var monochrome = (uint)((byte)(rawPixel << 1));
                    xrgbPixel = 0xFF000000 | (monochrome << 16) | (monochrome << 8) | monochrome;
                }

                // The palette or gray value still passes through the model's Dvc7 conversion,
                // which swaps the lowest and third bytes; gray values are unchanged by the swap.
                model.StoreRawPixel(xrgbPixel);
                break;
            }
            case 2:
            {
                if (offset >= compressedData.Length)
                {
                    throw new AvocentProtocolException(AvocentProtocolError.DvcTruncatedDirectPixel, "DVC 2-byte direct pixel is truncated");
                }

                // Seven plus eight bits form the 15-bit value that the model converts.
                rawPixel = (rawPixel << 8) | compressedData[offset++];
                model.StoreRawPixel(rawPixel);
                break;
            }
            case 3:
            {
                if (offset + 1 >= compressedData.Length)
                {
                    throw new AvocentProtocolException(AvocentProtocolError.DvcTruncatedDirectPixel, "DVC 3-byte direct pixel is truncated");
                }

                // Seven bits plus two full bytes form a 23-bit value.
                rawPixel = (rawPixel << 16) | (uint)(compressedData[offset++] << 8) | compressedData[offset++];
                model.StoreRawPixel(rawPixel);
                break;
            }
            default:
                throw new AvocentProtocolException(AvocentProtocolError.UnsupportedVideoColorDepth, $"unsupported DVC bytes-per-pixel mode {mode.DirectPixelByteCount}");
        }
    }

    /// <summary>
    /// Each bit chooses between the model's last different pixel (bit set) and its current pixel
    /// (bit clear). Both colors are read once, so pixels written during the sequence do not change
    /// which two colors are used.
    /// </summary>
    private static void DecodeTwoColorSequence(byte piece, ReadOnlySpan<byte> compressedData, ref int offset, AvocentVideoModel model)
    {
        if (model.RemainingPixels < 4)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcRunExceedsFrame, "DVC two-color base action exceeds remaining pixels");
        }

        model.GetTwoColorHistory(out var lastDifferentPixel, out var currentPixel);

        // Shifting by four moves command bits 3..0 under the 0x80 test in turn, giving four
        // pixels, most significant first: 0x65 paints current, last different, current, last
        // different.
        var bits = (uint)(piece << 4);
        for (var index = 0; index < 4; index++)
        {
            var outputPixel = (bits & 0x80) != 0 ? lastDifferentPixel : currentPixel;
            model.StorePixel(outputPixel);
            bits <<= 1;
        }

        // Bit 4 of the command asks for continuation bytes; each one carries seven pixels in bits
        // 6..0 and its own continue flag in bit 7.
        var continueSequence = (piece & 0x10) != 0;
        while (continueSequence)
        {
            if (offset >= compressedData.Length)
            {
                throw new AvocentProtocolException(AvocentProtocolError.DvcTruncatedPatternData, "DVC two-color continuation is truncated");
            }

            if (model.RemainingPixels < 7)
            {
                throw new AvocentProtocolException(AvocentProtocolError.DvcRunExceedsFrame, "DVC two-color continuation exceeds remaining pixels");
            }

            var pattern = compressedData[offset++];
            bits = (uint)(pattern << 1);
            for (var index = 0; index < 7; index++)
            {
                var outputPixel = (bits & 0x80) != 0 ? lastDifferentPixel : currentPixel;
                model.StorePixel(outputPixel);
                bits <<= 1;
            }

            continueSequence = (pattern & 0x80) != 0;
        }
    }

    /// <summary>
    /// The run being accumulated: its command bits, its count so far and the number of 5-bit chunks
    /// consumed.
    /// </summary>
    private struct PendingAction
    {
        internal PendingAction(byte action, uint count, int chunkCount)
        {
            Action = action;
            Count = count;
            ChunkCount = chunkCount;
        }

        internal byte Action { get; }

        internal uint Count { get; set; }

        internal int ChunkCount { get; set; }
    }
}
