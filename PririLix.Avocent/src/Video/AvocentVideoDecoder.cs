/*
 * Turns a stream of AVSP video messages into decoded frames. The payloads of one frame are
 * appended to a growing byte buffer until a message flagged end-of-frame arrives, then decoded in
 * one pass into a staging model. Only a decode that moves the cursor swaps staging with the
 * completed model, which Framebuffer, Width and Height read. Configure must be called before
 * ProcessMessage, and again after Reset. Any exception discards the partial frame but leaves the
 * completed frame as it was.
 */
using PririLix.Avocent.Protocol;
using PririLix.Avocent.Protocol.Avsp;

namespace PririLix.Avocent.Video;

internal sealed class AvocentVideoDecoder
{
    internal const int MaxDimension = 8192;
    /// <summary>
    /// Stricter than MaxDimension squared: 4096x4096 is exactly at the limit, while 8192x4096 is
    /// rejected.
    /// </summary>
    internal const int MaxActivePixels = 16 * 1024 * 1024;
    internal const int MaxCompressedFrameSize = 64 * 1024 * 1024;

    private readonly AvocentDvcDecoder dvcDecoder = new();
    private AvocentVideoModel completedModel = new();
    private AvocentVideoModel stagingModel = new();
    /// <summary>
    /// Kept between frames and only ever grown, so frames of a steady size reuse it.
    /// </summary>
    private byte[] assembledCompressed = Array.Empty<byte>();
    private int assembledLength;
    private bool modeConfigured;
    private AvocentDvcMode mode;
    private bool frameInProgress;
    private ushort frameWidth;
    private ushort frameHeight;
    private int framePixelCount;

    internal ReadOnlyMemory<uint> Framebuffer => completedModel.Framebuffer;

    internal int Width => completedModel.Width;

    internal int Height => completedModel.Height;

    /// <summary>
    /// Drops any partial frame and empties both models, so the next frame starts from a zeroed
    /// buffer rather than from pixels decoded under the old mode.
    /// </summary>
    internal void Configure(AvocentDvcMode mode)
    {
        this.mode = mode;
        modeConfigured = true;
        ClearAssemblyState();
        completedModel.ResetAll();
        stagingModel.ResetAll();
    }

    /// <summary>
    /// Returns true only when a complete frame was decoded and became the completed model; returns
    /// false for partial frames, empty frames and frames that changed nothing.
    /// </summary>
    internal bool ProcessMessage(ReadOnlySpan<byte> source)
    {
        if (!modeConfigured)
        {
            throw new AvocentProtocolException(AvocentProtocolError.VideoModeNotConfigured, "DVC mode must be configured before processing video messages");
        }

        try
        {
            var message = AvspVideoCodec.Parse(source);
            // A start-of-frame message discards any partial frame and begins a new one at its own
            // dimensions.
            if (message.IsStartOfFrame)
            {
                StartFrame(message.Width, message.Height);
            }
            else if (!frameInProgress)
            {
                // Resynchronize on this message. The previously completed model is
                // preserved until the new frame completes successfully.
                StartFrame(message.Width, message.Height);
            }
            else
            {
                EnsureFrameDimensions(message.Width, message.Height);
            }

            AppendPayload(message.Payload);
            if (!message.IsEndOfFrame)
            {
                return false;
            }

            // An end-of-frame with no payload at all leaves the completed frame untouched.
            if (assembledLength == 0)
            {
                ClearAssemblyState();
                return false;
            }

            PrepareStagingModel();
            var frameChanged = dvcDecoder.Decode(assembledCompressed.AsSpan(0, assembledLength), stagingModel, mode);
            // Cleared before the result check, so the next message begins fresh whether or not
            // this frame is kept.
            ClearAssemblyState();
            if (!frameChanged)
            {
                return false;
            }

            // The old completed model becomes the next staging model, and BeginFrame later
            // overwrites it from the new completed frame.
            SwapFrameModels();
            return true;
        }
        catch
        {
            ClearAssemblyState();
            throw;
        }
    }

    internal void Reset()
    {
        modeConfigured = false;
        mode = default;
        ClearAssemblyState();
        completedModel.ResetAll();
        stagingModel.ResetAll();
        // Unlike ClearAssemblyState, this also releases the assembly buffer.
        assembledCompressed = Array.Empty<byte>();
    }

    private void StartFrame(ushort width, ushort height)
    {
        framePixelCount = ValidateDimensions(width, height);
        frameInProgress = true;
        frameWidth = width;
        frameHeight = height;
        assembledLength = 0;
    }

    private void PrepareStagingModel()
    {
        // The staging model starts as a copy of the completed frame only when the sizes match and
        // that frame exists, so advance and copy runs build on the last image; otherwise it starts
        // zeroed.
        var clearHistory = completedModel.Width != frameWidth ||
                           completedModel.Height != frameHeight ||
                           completedModel.PixelCount == 0;
        stagingModel.BeginFrame(mode, frameWidth, frameHeight, framePixelCount, completedModel, clearHistory);
    }

    private void EnsureFrameDimensions(ushort width, ushort height)
    {
        if (width != frameWidth || height != frameHeight)
        {
            throw new AvocentProtocolException(AvocentProtocolError.VideoFrameDimensionsMismatch,
                $"video frame dimensions changed within a frame ({frameWidth}x{frameHeight} -> {width}x{height})");
        }
    }

    /// <summary>
    /// Empty payloads return early; the checked sum and the size cap keep the total at or below
    /// MaxCompressedFrameSize.
    /// </summary>
    private void AppendPayload(ReadOnlySpan<byte> payload)
    {
        if (payload.Length == 0)
        {
            return;
        }

        var newLength = checked(assembledLength + payload.Length);
        if (newLength > MaxCompressedFrameSize)
        {
            throw new AvocentProtocolException(AvocentProtocolError.VideoFrameDataTooLarge, $"compressed DVC frame size {newLength} exceeds {MaxCompressedFrameSize} bytes");
        }

        EnsureAssemblyCapacity(newLength);
        payload.CopyTo(assembledCompressed.AsSpan(assembledLength));
        assembledLength = newLength;
    }

    private void EnsureAssemblyCapacity(int requiredLength)
    {
        if (assembledCompressed.Length >= requiredLength)
        {
            return;
        }

        // A first allocation takes the exact size needed; after that capacity doubles up to the
        // cap, so 40 MiB needing 50 MiB grows to 64 MiB, not 80.
        var newCapacity = assembledCompressed.Length == 0 ? requiredLength : assembledCompressed.Length;
        checked
        {
            while (newCapacity < requiredLength)
            {
                var doubled = newCapacity * 2;
                newCapacity = doubled > MaxCompressedFrameSize ? MaxCompressedFrameSize : doubled;
                if (newCapacity < requiredLength && newCapacity == MaxCompressedFrameSize)
                {
                    throw new AvocentProtocolException(AvocentProtocolError.VideoFrameDataTooLarge, $"compressed DVC frame size {requiredLength} exceeds {MaxCompressedFrameSize} bytes");
                }
            }
        }

        Array.Resize(ref assembledCompressed, newCapacity);
    }

    private void SwapFrameModels() => (completedModel, stagingModel) = (stagingModel, completedModel);

    /// <summary>
    /// Resets frame tracking but keeps the assembly buffer for reuse.
    /// </summary>
    private void ClearAssemblyState()
    {
        frameInProgress = false;
        frameWidth = 0;
        frameHeight = 0;
        framePixelCount = 0;
        assembledLength = 0;
    }

    /// <summary>
    /// Returns width times height after rejecting a zero side, a side over 8192 or a product over
    /// the active-pixel limit.
    /// </summary>
    private static int ValidateDimensions(ushort width, ushort height)
    {
        if (width == 0 || height == 0)
        {
            throw new AvocentProtocolException(AvocentProtocolError.InvalidVideoDimensions, "video dimensions must be non-zero");
        }

        if (width > MaxDimension || height > MaxDimension)
        {
            throw new AvocentProtocolException(AvocentProtocolError.InvalidVideoDimensions,
                $"video dimensions {width}x{height} exceed {MaxDimension}x{MaxDimension}");
        }

        var pixelCount = checked(width * height);
        if (pixelCount > MaxActivePixels)
        {
            throw new AvocentProtocolException(AvocentProtocolError.InvalidVideoDimensions,
                $"video dimensions {width}x{height} exceed the {MaxActivePixels} active-pixel limit");
        }

        return pixelCount;
    }
}
