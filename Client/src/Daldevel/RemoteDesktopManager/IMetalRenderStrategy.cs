/*
 * Declares a disposable rendering contract: set up with a Metal device, a memory buffer and
 * dimensions, begin or abort frames for a dirty rectangle, and commit to a command buffer and
 * drawable.
 */
namespace Daldevel.RemoteDesktopManager;

using System;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Metal;

public interface IMetalRenderStrategy : IDisposable {
    string Name { get; }
    bool Setup(IMTLDevice device, IMemoryBuffer buffer, int width, int height);
    bool BeginFrame(CGRect dirtyRect);
    void AbortFrame();
    void Commit(IMTLCommandBuffer commandBuffer, IMTLDrawable drawable);
    IMTLTexture Texture { get; }
}
