/*
 * Holds one frame of 32-bit pixels, the write cursor that the DVC decoder moves through it, and a
 * two-color history of the current pixel and the last different one. BeginFrame must run before
 * any pixel is written. It sets size and mode, resets cursor and history, and seeds the buffer
 * from a source frame or with zeros. Stores go through StorePixel, which bounds-checks the cursor
 * and feeds the history; Advance feeds the history from pixels already in the buffer.
 */
using PririLix.Avocent.Protocol;

namespace PririLix.Avocent.Video;

internal sealed class AvocentVideoModel
{
    private uint[] framebuffer = Array.Empty<uint>();
    private int capacity;
    private int position;
    private AvocentDvcMode mode;
    private uint defaultPixel;
    private bool hasHistoryPixel;
    private uint currentPixel;
    private uint lastDifferentPixel;

    internal int Width { get; private set; }

    internal int Height { get; private set; }

    internal int PixelCount { get; private set; }

    internal int Position => position;

    internal int RemainingPixels => PixelCount - position;

    /// <summary>
    /// The array may be larger than PixelCount, so only its first PixelCount entries are exposed.
    /// </summary>
    internal ReadOnlyMemory<uint> Framebuffer => new(framebuffer, 0, PixelCount);

    internal void BeginFrame(AvocentDvcMode mode, int width, int height, int pixelCount, AvocentVideoModel? source, bool clearHistory)
    {
        EnsureCapacity(pixelCount);
        this.mode = mode;
        // Raw 0 converts to 0xFF000000, opaque black, for every depth; it seeds fills and
        // two-color history at the start of the frame.
        defaultPixel = ConvertRawPixel(0, mode);
        Width = width;
        Height = height;
        PixelCount = pixelCount;
        position = 0;
        hasHistoryPixel = false;
        currentPixel = 0;
        lastDifferentPixel = 0;

        // Copying needs matching pixel counts; otherwise the reused buffer is zeroed, so pixels
        // from an earlier frame size are not kept.
        if (!clearHistory && source is not null && source.PixelCount == pixelCount)
        {
            Array.Copy(source.framebuffer, framebuffer, pixelCount);
        }
        else
        {
            Array.Clear(framebuffer, 0, pixelCount);
        }
    }

    /// <summary>
    /// Keeps the buffer array and capacity; only dimensions, cursor and history go back to zero.
    /// </summary>
    internal void ResetAll()
    {
        Width = 0;
        Height = 0;
        PixelCount = 0;
        position = 0;
        hasHistoryPixel = false;
        defaultPixel = 0;
        currentPixel = 0;
        lastDifferentPixel = 0;
    }

    internal void StoreRawPixel(uint rawPixel) => StorePixel(ConvertRawPixel(rawPixel, mode));

    internal void StorePixel(uint pixel)
    {
        if (position >= PixelCount)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcRunExceedsFrame, "cannot store pixels beyond the active frame size");
        }

        framebuffer[position] = pixel;
        UpdateHistory(pixel);
        position++;
    }

    internal void Advance(int count)
    {
        if (count > RemainingPixels)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcRunExceedsFrame, "advance run exceeds the active frame size");
        }

        var end = position + count;
        while (position < end)
        {
            // Skipped pixels keep their previous-frame values but still update the history, so a
            // later two-color pattern sees them.
            UpdateHistory(framebuffer[position]);
            position++;
        }
    }

    internal void GetTwoColorHistory(out uint lastDifferentPixel, out uint currentPixel)
    {
        currentPixel = hasHistoryPixel ? this.currentPixel : defaultPixel;
        // Before any pixel has been seen, both colors are the default black.
        lastDifferentPixel = hasHistoryPixel ? this.lastDifferentPixel : currentPixel;
    }

    private void UpdateHistory(uint pixel)
    {
        if (!hasHistoryPixel)
        {
            currentPixel = pixel;
            lastDifferentPixel = pixel;
            hasHistoryPixel = true;
            return;
        }

        // Only a change shifts the history: A, A, B leaves current B and last different A, and
        // another B changes nothing.
        if (pixel != currentPixel)
        {
            lastDifferentPixel = currentPixel;
            currentPixel = pixel;
        }
    }

    internal void FillPrevious(int count)
    {
        if (count > RemainingPixels)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcRunExceedsFrame, "fill run exceeds the active frame size");
        }

        // Repeats the pixel just before the cursor, which at the start of a row is the last pixel
        // of the row above.
        var pixel = position == 0 ? defaultPixel : framebuffer[position - 1];
        for (var index = 0; index < count; index++)
        {
            StorePixel(pixel);
        }
    }

    internal void CopyPreviousRow(int count)
    {
        if (count > RemainingPixels)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcRunExceedsFrame, "copy run exceeds the active frame size");
        }

        // In the first row the source is pixel 0. Pixels are read in order while being written, so
        // a run longer than Width rereads cells that this same run just wrote.
        var source = position < Width ? 0 : position - Width;
        if (source + count > PixelCount)
        {
            throw new AvocentProtocolException(AvocentProtocolError.DvcRunExceedsFrame, "copy source exceeds the active frame size");
        }

        for (var index = 0; index < count; index++)
        {
            var pixel = framebuffer[source + index];
            StorePixel(pixel);
        }
    }

    private void EnsureCapacity(int pixelCount)
    {
        if (pixelCount <= capacity)
        {
            return;
        }

        // The old contents need no copying, because BeginFrame overwrites the range in use.
        framebuffer = new uint[pixelCount];
        capacity = pixelCount;
    }

    /// <summary>
    /// Dvc7 swaps the lowest and third bytes. The 15-bit modes widen three 5-bit fields to 8 bits,
    /// so 0x7FFF gives 0xFFF8F8F8. The 23-bit modes widen 7-bit fields and ignore bits 7 and 15, so
    /// 0x7F7F7F gives 0xFFFEFEFE.
    /// </summary>
    private static uint ConvertRawPixel(uint rawPixel, AvocentDvcMode mode) => mode.Depth switch
    {
        AvocentDvcMode.Dvc7 => 0xFF000000 | ((rawPixel & 0xFF) << 16) | (((rawPixel & 0xFF00) >> 8) << 8) | ((rawPixel & 0xFF0000) >> 16),
        AvocentDvcMode.Dvc9 or AvocentDvcMode.Dvc12 or AvocentDvcMode.Dvc15 =>
            0xFF000000 | (((rawPixel & 0x1F) << 3) << 16) | (((rawPixel & 0x3E0) >> 2) << 8) | ((rawPixel & 0x7C00) >> 7),
        AvocentDvcMode.Dvc18 or AvocentDvcMode.Dvc21 or AvocentDvcMode.Dvc23 =>
            0xFF000000 | (((rawPixel & 0x7F) << 1) << 16) | (((rawPixel & 0x7F00) >> 7) << 8) | ((rawPixel & 0x7F0000) >> 15),
        _ => 0xFF000000 | ((rawPixel & 0xFF) << 16) | (((rawPixel & 0xFF00) >> 8) << 8) | ((rawPixel & 0xFF0000) >> 16)
    };
}
