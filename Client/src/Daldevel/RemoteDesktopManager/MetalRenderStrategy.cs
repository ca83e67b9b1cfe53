using System;
using System.Threading;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Managers;
using Metal;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Copy-and-wait strategy: one texture, synchronous <c>ReplaceRegion</c> on
/// each dirty frame, blocking <c>WaitUntilCompleted</c> after each Commit.
/// No tearing, no race between the upload and the render, but every frame
/// stalls the render thread until the GPU finishes.
/// </summary>
public sealed class CopyingMetalRenderStrategy : IMetalRenderStrategy
{
    private IMemoryBuffer buffer;
    private IMTLTexture texture;
    private int width;

    public string Name => "Copying";

    public IMTLTexture Texture => texture;

    /// <summary>
    /// All previous state is released first. A failed setup therefore leaves no texture and a null
    /// buffer, and BeginFrame returns false.
    /// </summary>
    public bool Setup(IMTLDevice device, IMemoryBuffer buffer, int width, int height)
    {
        texture?.Dispose();
        texture = null;
        this.buffer = null;

        if (device == null || buffer == null || width < 1 || height < 1)
            return false;

        var desc = new MTLTextureDescriptor
        {
            PixelFormat = MTLPixelFormat.BGRA8Unorm,
            Width = (nuint)width,
            Height = (nuint)height,
            MipmapLevelCount = MetalRendererHelper.MipLevelCount(width, height),
        };

        texture = device.CreateTexture(desc);
        if (texture == null)
        {
            LogManager.LogSilentError("CopyingMetalRenderStrategy: failed to create texture", true);
            return false;
        }

        unsafe
        {
            // The whole surface is uploaded once. The row stride is width times 4 bytes for BGRA8.
            texture.ReplaceRegion(
                new MTLRegion { Origin = new MTLOrigin(0, 0, 0), Size = new MTLSize(width, height, 1) },
                0, buffer.Handle, (nuint)width * 4);
        }

        this.buffer = buffer;
        this.width = width;
        return true;
    }

    public bool BeginFrame(CGRect dirtyRect)
    {
        var ptr = buffer?.Handle ?? IntPtr.Zero;
        if (texture == null || dirtyRect.IsEmpty || ptr == IntPtr.Zero)
            return false;

        // This is the byte offset of the rect's top-left pixel in the shared buffer. For example,
        // X 10 and Y 2 at width 100 give (200+10)*4 = 840.
        var offset = ((int)(dirtyRect.Y * width) + (int)dirtyRect.X) * 4;
        unsafe
        {
            texture.ReplaceRegion(
                new MTLRegion
                {
                    Origin = new MTLOrigin((nint)dirtyRect.X, (nint)dirtyRect.Y, 0),
                    Size = new MTLSize((nint)dirtyRect.Width, (nint)dirtyRect.Height, 1),
                },
                0, ptr + offset, (nuint)width * 4);
        }
        return true;
    }

    // Synchronous path mutates in place — no slot reservation to undo.
    public void AbortFrame() { }

    public void Commit(IMTLCommandBuffer commandBuffer, IMTLDrawable drawable)
    {
        commandBuffer.PresentDrawable(drawable);
        commandBuffer.Commit();
        // Blocking: guarantees the next BeginFrame's ReplaceRegion won't
        // race with a prior in-flight command buffer reading texture.
        commandBuffer.WaitUntilCompleted();
    }

    public void Dispose()
    {
        texture?.Dispose();
        texture = null;
        buffer = null;
    }
}

/// <summary>
/// Triple-buffered strategy: three textures + counting semaphore
/// (<see cref="MaxInFlight"/>). Render thread uploads to
/// <c>textures[currentIndex]</c>, commits, and advances. A GPU completion
/// handler releases the semaphore by exactly one, so the render thread
/// only proceeds when fewer than <see cref="MaxInFlight"/> command
/// buffers are outstanding. A texture the GPU might be reading from is
/// never overwritten by a new upload.
/// </summary>
public sealed class BufferedMetalRenderStrategy : IMetalRenderStrategy
{
    /// <summary>Number of textures, and of command buffers allowed in flight.</summary>
    private const int MaxInFlight = 3;

    private SemaphoreSlim semaphore;
    private IMTLTexture[] textures;
    /// <summary>
    /// Per-slot catch-up rects. Each slot accumulates every dirty rect
    /// reported since its own last upload, and uploads that union the next
    /// time it is used.
    /// </summary>
    private CGRect[] catchUpRects;
    private int currentIndex;
    private IMemoryBuffer buffer;
    private int width;

    public string Name => "Buffered";

    /// <summary>
    /// This is the slot the next BeginFrame and Commit will use. It advances after each Commit.
    /// </summary>
    public IMTLTexture Texture => textures?[currentIndex];

    public bool Setup(IMTLDevice device, IMemoryBuffer buffer, int width, int height)
    {
        // Drain runs before the textures are disposed, so no in-flight command buffer can still be
        // reading them.
        Drain();
        semaphore?.Dispose();
        semaphore = null;

        if (textures != null)
        {
            foreach (var t in textures)
                t?.Dispose();
        }
        textures = null;

        this.buffer = null;

        if (device == null || buffer == null || width < 1 || height < 1)
            return false;

        var desc = new MTLTextureDescriptor
        {
            PixelFormat = MTLPixelFormat.BGRA8Unorm,
            Width = (nuint)width,
            Height = (nuint)height,
            MipmapLevelCount = MetalRendererHelper.MipLevelCount(width, height),
        };

        var newTextures = new IMTLTexture[MaxInFlight];
        for (int i = 0; i < MaxInFlight; i++)
        {
            newTextures[i] = device.CreateTexture(desc);
            if (newTextures[i] == null)
            {
                // A partial allocation is discarded entirely. The earlier textures and semaphore
                // have already been released, so the strategy stays unset.
                foreach (var t in newTextures)
                    t?.Dispose();
                LogManager.LogSilentError($"BufferedMetalRenderStrategy: failed to create texture slot {i}", true);
                return false;
            }
        }

        // Fresh slots need full uploads before their first draw — seed each
        // one's catch-up rect with the whole surface. They'll self-clear on
        // the first successful BeginFrame.
        var fullSurface = new CGRect(0, 0, width, height);
        catchUpRects = new CGRect[MaxInFlight];
        for (int i = 0; i < MaxInFlight; i++)
            catchUpRects[i] = fullSurface;

        // The semaphore starts with all three permits free, so the first three frames do not wait.
        semaphore = new SemaphoreSlim(MaxInFlight, MaxInFlight);
        textures = newTextures;
        this.buffer = buffer;
        this.width = width;
        currentIndex = 0;
        return true;
    }

    public bool BeginFrame(CGRect dirtyRect)
    {
        if (textures == null)
            return false;

        // Accumulate the new dirty rect into EVERY slot's catch-up so that
        // whichever slot the render thread uses later inherits coverage of
        // changes it never saw. This happens before waiting on the semaphore.
        if (!dirtyRect.IsEmpty)
        {
            // A dirty rect is added to every slot's catch-up rect. For example, a change at
            // (0,0,10,10) followed by one at (50,50,10,10) leaves any slot that skipped both with
            // the union (0,0,60,60).
            for (int i = 0; i < MaxInFlight; i++)
                catchUpRects[i] = catchUpRects[i].IsEmpty
                    ? dirtyRect
                    : CGRect.Union(catchUpRects[i], dirtyRect);
        }

        // Hold the render thread here until one of the K command buffers
        // completes. The completion handler of the matching earlier frame
        // releases exactly one permit (see Commit). Render-thread only.
        semaphore.Wait();

        // Even when this frame's dirty rect is empty, a slot can still have accumulated changes
        // from frames it did not handle.
        var uploadRect = catchUpRects[currentIndex];
        var ptr = buffer?.Handle ?? IntPtr.Zero;
        if (uploadRect.IsEmpty || ptr == IntPtr.Zero)
        {
            // Slot already up to date, or no buffer — nothing to upload.
            // Return the permit explicitly because no completion handler
            // will be attached.
            semaphore.Release();
            return false;
        }

        // The offset formula is the same as the copying strategy's. The stride stays the full
        // surface width even for partial rects.
        var offset = ((int)(uploadRect.Y * width) + (int)uploadRect.X) * 4;
        unsafe
        {
            textures[currentIndex].ReplaceRegion(
                new MTLRegion
                {
                    Origin = new MTLOrigin((nint)uploadRect.X, (nint)uploadRect.Y, 0),
                    Size = new MTLSize((nint)uploadRect.Width, (nint)uploadRect.Height, 1),
                },
                0, ptr + offset, (nuint)width * 4);
        }

        // This upload brought the slot up to date; clear its catch-up.
        catchUpRects[currentIndex] = CGRect.Empty;

        return true;
    }

    // Releases the permit taken by BeginFrame; the catch-up rects are left as they are.
    public void AbortFrame()
    {
        // Call this only after a BeginFrame that returned true and before Commit. Otherwise the
        // permit count rises above the number that were taken.
        semaphore?.Release();
    }

    public void Commit(IMTLCommandBuffer commandBuffer, IMTLDrawable drawable)
    {
        // The slot index and semaphore are captured into locals, so the handler does not depend on
        // the fields after currentIndex advances or Setup replaces the semaphore.
        var slotIndex = currentIndex;
        var sem = semaphore;

        // Completion handler fires on a Metal-internal thread and releases
        // exactly one permit back to the render loop. CompletedHandler is
        // single-fire per command buffer, which keeps Wait/Release balanced.
        commandBuffer.AddCompletedHandler(_ => sem.Release());
        commandBuffer.PresentDrawable(drawable);
        commandBuffer.Commit();

        // The index advances only on Commit. A frame that returns false reuses the same slot next
        // time.
        currentIndex = (slotIndex + 1) % MaxInFlight;
    }

    public void Dispose()
    {
        // Drain outstanding command buffers before releasing textures so no
        // in-flight GPU work reads a freed texture.
        Drain();

        if (textures != null)
        {
            foreach (var t in textures)
                t?.Dispose();
            textures = null;
        }

        // The semaphore is disposed only after Drain, so a late completion handler cannot call
        // Release on a disposed semaphore.
        semaphore?.Dispose();
        semaphore = null;

        buffer = null;
    }

    /// <summary>
    /// Acquire all <see cref="MaxInFlight"/> permits. Because every
    /// in-flight command buffer holds one and releases it via its
    /// completion handler, acquiring all K back proves the pipeline is
    /// empty. Safe to call from any thread except an in-flight completion
    /// handler body (which would self-deadlock).
    /// </summary>
    private void Drain()
    {
        if (semaphore == null)
            return;

        // Each Wait blocks until one in-flight buffer completes. The permits are not released
        // afterward, so this semaphore cannot be used for frames again.
        for (int i = 0; i < MaxInFlight; i++)
            semaphore.Wait();
    }
}
