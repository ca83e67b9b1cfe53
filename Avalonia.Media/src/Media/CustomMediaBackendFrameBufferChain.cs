/*
 * Hands out frame buffers by calling a delegate that internal code supplies, passing the requested
 * pixel size; it keeps no buffers itself.
 */
using System;
using Avalonia;

namespace Avalonia.Media;

public sealed class CustomMediaBackendFrameBufferChain
{
    private readonly Func<PixelSize, CustomMediaBackendFrameBuffer> _getNextFrameBuffer;

    internal CustomMediaBackendFrameBufferChain(Func<PixelSize, CustomMediaBackendFrameBuffer> getNextFrameBuffer)
    {
        _getNextFrameBuffer = getNextFrameBuffer;
    }

    public CustomMediaBackendFrameBuffer GetNextFrameBuffer(PixelSize size) => _getNextFrameBuffer(size);
}
