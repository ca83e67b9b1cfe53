/*
 * Exposes three delegates that internal code supplies, so a backend can lock pixel memory, present
 * the frame and release it; each public method only forwards to its delegate.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Platform;

namespace Avalonia.Media;

public sealed class CustomMediaBackendFrameBuffer : IDisposable
{
    private readonly Func<ILockedFramebuffer> _lockFramebuffer;
    private readonly Func<Task<PresentationResult>> _presentAsync;
    private readonly Action _dispose;

    internal CustomMediaBackendFrameBuffer(
        Func<ILockedFramebuffer> lockFramebuffer,
        Func<Task<PresentationResult>> presentAsync,
        Action dispose)
    {
        _lockFramebuffer = lockFramebuffer;
        _presentAsync = presentAsync;
        _dispose = dispose;
    }

    public ILockedFramebuffer Lock() => _lockFramebuffer();

    /// <summary>
    /// Whether the frame was shown or dropped is decided by the presenting delegate, not here.
    /// </summary>
    public Task<PresentationResult> Present() => _presentAsync();

    public void Dispose() => _dispose();

    public enum PresentationResult
    {
        Presented,
        Discarded
    }
}
