/*
 * Shows a surface-backed memory buffer through Metal by creating a texture directly on the
 * buffer's IOSurface, so frames need no per-frame pixel copy. Setup replaces any earlier texture
 * and reports success. BeginFrame only checks that a texture exists, AbortFrame does nothing,
 * Commit presents and commits, and Dispose releases the texture.
 */
using System;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Managers;
using Metal;

namespace Daldevel.RemoteDesktopManager
{
    public sealed class UnifiedMemoryMetalRenderStrategy : IMetalRenderStrategy, IDisposable
    {
        private IMTLTexture texture;
        public string Name => "Unified";
        public IMTLTexture Texture => texture;

        public bool Setup(IMTLDevice device, IMemoryBuffer buffer, int width, int height)
        {
            // The old texture is released first, so a failed Setup leaves Texture null rather than
            // pointing at a stale surface.
            texture?.Dispose();
            texture = null;

            if (device == null || buffer == null || width < 1 || height < 1)
            {
                return false;
            }

            // Only surface-backed buffers work here; any other buffer is logged and rejected.
            var surfaceBuffer = buffer as ISurfaceBackedMemoryBuffer;
            if (surfaceBuffer == null)
            {
                LogManager.LogSilentError("UnifiedMemoryMetalRenderStrategy: buffer is not surface-backed");
                return false;
            }

            var descriptor = new MTLTextureDescriptor
            {
                PixelFormat = MTLPixelFormat.BGRA8Unorm,
                Width = (nuint)width,
                Height = (nuint)height
            };

            // The surface is locked read-only just for the duration of the texture creation call.
            surfaceBuffer.LockSurface(readOnly: true);
            texture = device.CreateTexture(descriptor, surfaceBuffer.Surface, 0);
            surfaceBuffer.UnlockSurface(readOnly: true);

            if (texture == null)
            {
                LogManager.LogSilentError("UnifiedMemoryMetalRenderStrategy: failed to create IOSurface-backed texture");
            }

            return texture != null;
        }

        /// <summary>
        /// Nothing is copied per frame, so this only reports whether Setup succeeded; dirtyRect is
        /// unused.
        /// </summary>
        public bool BeginFrame(CGRect dirtyRect)
        {
            return texture != null;
        }

        public void AbortFrame()
        {
        }

        public void Commit(IMTLCommandBuffer commandBuffer, IMTLDrawable drawable)
        {
            // The present is scheduled before Commit, because Metal only honours presentDrawable
            // on a command buffer that has not yet been committed.
            commandBuffer.PresentDrawable(drawable);
            commandBuffer.Commit();
        }

        public void Dispose()
        {
            texture?.Dispose();
            texture = null;
        }
    }
}
