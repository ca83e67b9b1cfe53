/*
 * Shows decoded pixel buffers through Avalonia composition. It imports each buffer's IOSurface as
 * a GPU image and submits it to a CompositionDrawingSurface, using two Metal shared events as
 * timeline semaphores. CreateAsync returns null unless the compositor supports IOSurfaceRef images
 * and MetalSharedEvent semaphores and a Metal device and both events can be created.
 * UpdateFrameAsync runs one submission at a time, keeps the submitted buffer alive until it is
 * replaced, and caches imported images by handle. Suspend and Resume gate incoming frames, and
 * DisposeAsync waits for the last submission before releasing managed and then native resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Platform;
using Avalonia.Rendering.Composition;

internal sealed class MetalSharedSurface : IAsyncDisposable
{
    /// <summary>
    /// Selectors are registered once and reused for every message send.
    /// </summary>
    private static readonly IntPtr s_selNewSharedEvent = ObjCRuntime.RegisterName("newSharedEvent");
    private static readonly IntPtr s_selSetSignaledValue = ObjCRuntime.RegisterName("setSignaledValue:");
    private static readonly IntPtr s_selRelease = ObjCRuntime.RegisterName("release");

    [System.Runtime.InteropServices.DllImport(
        "/System/Library/Frameworks/Metal.framework/Metal",
        EntryPoint = "MTLCreateSystemDefaultDevice")]
    private static extern IntPtr MTLCreateSystemDefaultDevice();

    [System.Runtime.InteropServices.DllImport("libobjc.dylib", EntryPoint = "objc_msgSend")]
    private static extern IntPtr objc_msgSend_ptr_void(IntPtr receiver, IntPtr selector);

    [System.Runtime.InteropServices.DllImport("libobjc.dylib", EntryPoint = "objc_msgSend")]
    private static extern void objc_msgSend_void_u64(IntPtr receiver, IntPtr selector, ulong value);

    [System.Runtime.InteropServices.DllImport("libobjc.dylib", EntryPoint = "objc_msgSend")]
    private static extern void objc_msgSend_void(IntPtr receiver, IntPtr selector);

    private readonly IntPtr _device;
    /// <summary>
    /// Shared event imported as the presentation semaphore; CreateAsync signals it to
    /// ulong.MaxValue.
    /// </summary>
    private readonly IntPtr _mtlEvent;
    /// <summary>
    /// Shared event imported as the render semaphore.
    /// </summary>
    private readonly IntPtr _mtlEvent1;
    /// <summary>
    /// Keyed by IOSurface handle, so a handle seen again reuses its earlier import; entries are
    /// removed only in DisposeAsync.
    /// </summary>
    private readonly Dictionary<IntPtr, ICompositionImportedGpuImage> _importedImages = new();
    private readonly ICompositionGpuInterop _gpuInterop;
    private readonly CompositionDrawingSurface _surface;
    private readonly ICompositionImportedGpuSemaphore _presentationSemaphore;
    private readonly ICompositionImportedGpuSemaphore _renderSemaphore;
    /// <summary>
    /// The most recent submission, awaited by the next UpdateFrameAsync, by Suspend and by
    /// DisposeAsync.
    /// </summary>
    private Task _submitTask;
    /// <summary>
    /// The buffer whose surface was last submitted; it is disposed only when replaced, on Suspend
    /// or on dispose, so its memory stays valid while that submission is in flight.
    /// </summary>
    private PixelBuffer _presentingBuffer;
    private bool _disposed;
    /// <summary>
    /// Set by Suspend and cleared by Resume; while it is true, incoming frames are disposed unused.
    /// </summary>
    private bool _showing;
    /// <summary>
    /// Timeline value counter that starts at 0 and increases by one per submission.
    /// </summary>
    private ulong _content;

    private MetalSharedSurface(
        ICompositionGpuInterop gpuInterop,
        CompositionDrawingSurface surface,
        ICompositionImportedGpuSemaphore presentationSemaphore,
        ICompositionImportedGpuSemaphore renderSemaphore,
        IntPtr device,
        IntPtr mtlEvent,
        IntPtr mtlEvent1)
    {
        _gpuInterop = gpuInterop;
        _surface = surface;
        _presentationSemaphore = presentationSemaphore;
        _renderSemaphore = renderSemaphore;
        _device = device;
        _mtlEvent = mtlEvent;
        _mtlEvent1 = mtlEvent1;
    }

    public static async Task<MetalSharedSurface?> CreateAsync(Compositor compositor)
    {
        var gpuInterop = await compositor.TryGetCompositionGpuInterop();
        if (gpuInterop == null || !gpuInterop.SupportedImageHandleTypes.Contains("IOSurfaceRef"))
            return null;
        if (!gpuInterop.SupportedSemaphoreTypes.Contains("MetalSharedEvent"))
            return null;

        var device = MTLCreateSystemDefaultDevice();
        if (device == IntPtr.Zero)
            return null;

        var mtlEvent0 = objc_msgSend_ptr_void(device, s_selNewSharedEvent);
        var mtlEvent1 = objc_msgSend_ptr_void(device, s_selNewSharedEvent);
        // On partial failure, releases whichever event was created and then the device, so nothing
        // leaks when null is returned.
        if (mtlEvent0 == IntPtr.Zero || mtlEvent1 == IntPtr.Zero)
        {
            if (mtlEvent0 != IntPtr.Zero)
                objc_msgSend_void(mtlEvent0, s_selRelease);
            if (mtlEvent1 != IntPtr.Zero)
                objc_msgSend_void(mtlEvent1, s_selRelease);
            objc_msgSend_void(device, s_selRelease);
            return null;
        }

        // With this event already signalled at ulong.MaxValue, a wait on it for any submission
        // value such as _content is already satisfied, so the surface update does not block on it.
        objc_msgSend_void_u64(mtlEvent0, s_selSetSignaledValue, ulong.MaxValue);
        var presentationSemaphore = gpuInterop.ImportSemaphore(new PlatformHandle(mtlEvent0, "MetalSharedEvent"));
        var renderSemaphore = gpuInterop.ImportSemaphore(new PlatformHandle(mtlEvent1, "MetalSharedEvent"));
        var surface = compositor.CreateDrawingSurface();

        return new MetalSharedSurface(
            gpuInterop,
            surface,
            presentationSemaphore,
            renderSemaphore,
            device,
            mtlEvent0,
            mtlEvent1);
    }

    public CompositionSurfaceVisual CreateSurfaceVisual(Compositor compositor, Size size)
    {
        var visual = compositor.CreateSurfaceVisual();
        visual.Surface = _surface;
        visual.Size = new Vector(size.Width, size.Height);
        return visual;
    }

    public async Task UpdateFrameAsync(PixelBuffer pixelBuffer, Size size)
    {
        // The method takes ownership of pixelBuffer: every early return disposes it, and otherwise
        // it becomes _presentingBuffer.
        if (_disposed || _showing)
        {
            pixelBuffer.Dispose();
            return;
        }

        var existingTask = _submitTask;
        // Re-reads _submitTask after each await, since another call may have started a new
        // submission meanwhile; failures of earlier submissions are ignored here.
        while (existingTask != null && !existingTask.IsCompleted)
        {
            try
            {
                await existingTask;
            }
            catch
            {
            }
            existingTask = _submitTask;
        }

        // DisposeAsync may have run during the wait.
        if (_disposed)
        {
            pixelBuffer.Dispose();
            return;
        }

        // Safe to release now, because the submission that used it has completed.
        DisposePresentingBuffer();

        var handleValue = pixelBuffer.Handle;
        // A zero handle has no surface to import, so the frame is dropped.
        if (handleValue == IntPtr.Zero)
        {
            pixelBuffer.Dispose();
            return;
        }

        _presentingBuffer = pixelBuffer;

        if (!_importedImages.TryGetValue(handleValue, out var importedImage))
        {
            var platformHandle = new PlatformHandle(handleValue, "IOSurfaceRef");
            // Only used on the first import of a handle; a later buffer with the same handle
            // reuses that import and its size.
            var properties = new PlatformGraphicsExternalImageProperties
            {
                Width = (int)pixelBuffer.Width,
                Height = (int)pixelBuffer.Height,
                Format = PlatformGraphicsExternalImageFormat.B8G8R8A8UNorm,
                TopLeftOrigin = true,
            };
            importedImage = _gpuInterop.ImportImage(platformHandle, properties);
            _importedImages[handleValue] = importedImage;
        }

        // Post-increment: the first frame uses 0 and the next uses 1, and the same value is passed
        // for both the wait and the signal.
        var nextContent = _content++;

        _submitTask = _surface.UpdateWithTimelineSemaphoresAsync(
            importedImage,
            _presentationSemaphore,
            nextContent,
            _renderSemaphore,
            nextContent);

        // Exceptions from this submission reach this caller; later callers ignore them.
        await _submitTask;
    }

    public void Suspend()
    {
        _showing = true;
        var pending = _submitTask;
        // If the submission is still running, the buffer is disposed only after it ends; clearing
        // the field stops DisposePresentingBuffer from disposing it a second time.
        if (pending != null && !pending.IsCompleted && _presentingBuffer != null)
        {
            _ = DisposeAfterAsync(pending, _presentingBuffer);
            _presentingBuffer = null;
            return;
        }
        DisposePresentingBuffer();
    }

    /// <summary>
    /// Fire-and-forget helper; a failed submission still leads to the buffer being disposed.
    /// </summary>
    private static async Task DisposeAfterAsync(Task pending, PixelBuffer buffer)
    {
        try
        {
            await pending;
        }
        catch
        {
        }
        buffer.Dispose();
    }

    public void Resume()
    {
        _showing = false;
    }

    private void DisposePresentingBuffer()
    {
        if (_presentingBuffer != null)
        {
            _presentingBuffer.Dispose();
            _presentingBuffer = null;
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Idempotent; it waits for the last submission, then disposes the buffer, imported images,
        // semaphores and surface, and only then releases the native events and device they were
        // built from.
        if (_disposed)
            return;

        _disposed = true;
        var pendingTask = _submitTask;
        if (pendingTask != null && !pendingTask.IsCompleted)
        {
            try
            {
                await pendingTask;
            }
            catch
            {
            }
        }
        DisposePresentingBuffer();

        foreach (var importedImage in _importedImages.Values)
        {
            await importedImage.DisposeAsync();
        }

        _importedImages.Clear();
        await _presentationSemaphore.DisposeAsync();
        await _renderSemaphore.DisposeAsync();
        _surface.Dispose();

        if (_mtlEvent != IntPtr.Zero)
            objc_msgSend_void(_mtlEvent, s_selRelease);
        if (_mtlEvent1 != IntPtr.Zero)
            objc_msgSend_void(_mtlEvent1, s_selRelease);
        if (_device != IntPtr.Zero)
            objc_msgSend_void(_device, s_selRelease);
    }
}
