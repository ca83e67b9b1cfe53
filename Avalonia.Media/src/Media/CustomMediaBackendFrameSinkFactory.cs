/*
 * Holds the frame buffer chain given at construction and returns that same instance from every
 * GetFrameBufferChain call.
 */
using Avalonia.Media;

namespace Avalonia.Media;

public sealed class CustomMediaBackendFrameSinkFactory
{
    private readonly CustomMediaBackendFrameBufferChain _frameBufferChain;

    internal CustomMediaBackendFrameSinkFactory(CustomMediaBackendFrameBufferChain frameBufferChain)
    {
        _frameBufferChain = frameBufferChain;
    }

    public CustomMediaBackendFrameBufferChain GetFrameBufferChain() => _frameBufferChain;
}
