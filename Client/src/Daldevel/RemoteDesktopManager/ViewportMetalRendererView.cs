/*
 * Displays a rectangular slice (the viewport) of a larger CPU-side BGRA frame buffer in an
 * MTKView. The default constructor creates the command queue and default library, loads the two
 * shader functions, and then builds the buffers and the pipeline, which need those functions.
 * Initialize allocates a texture the size of the viewport. RegionUpdated merges dirty rectangles
 * under a lock. Draw takes that merged rectangle, copies those pixels from the memory buffer into
 * the texture, regenerates mipmaps, renders a textured unit quad and presents. The view is paused
 * and redraws only when display is requested.
 */
using System;
using System.Runtime.InteropServices;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using Metal;
using MetalKit;
using ObjCRuntime;
using OpenTK.Mathematics;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public class ViewportMetalRendererView : MTKView, IRendererView
    {
        private IMTLCommandQueue commandQueue;
        private IMTLLibrary defaultLibrary;
        private IMTLFunction fragmentProgram;
        /// <summary>
        /// Sized to the viewport, not to the whole buffer; it is null until Initialize sees a
        /// non-empty viewport.
        /// </summary>
        private IMTLTexture frameTexture;
        private IMTLRenderPipelineState pipelineState;
        /// <summary>
        /// Maps the unit quad onto clip space; it is written into uniformsBuffer by UpdateUniforms.
        /// </summary>
        private Matrix4 projectionMatrix;
        private IMTLBuffer uniformsBuffer;

        // Bounding rectangle of all pixels updated since the last Draw() call.
        // Guarded by updateRectLock.
        private CoreGraphics.CGRect updateRect;
        private readonly object updateRectLock = new object();

        /// <summary>
        /// Two triangles that cover the unit square from 0 to 1; the projection matrix stretches
        /// that square across the drawable.
        /// </summary>
        private static readonly MetalVertex[] vertices = new MetalVertex[]
        {
            new MetalVertex(0.0f, 0.0f),
            new MetalVertex(1.0f, 0.0f),
            new MetalVertex(1.0f, 1.0f),

            new MetalVertex(0.0f, 0.0f),
            new MetalVertex(1.0f, 1.0f),
            new MetalVertex(0.0f, 1.0f)
        };

        private IMTLBuffer vertexBuffer;
        private IMTLFunction vertexProgram;

        // Viewport region within the remote desktop coordinate space (pixels).
        // Used with Initialize(MemoryBuffer,int,int,CGRect) to draw only the
        // visible slice of a larger remote display.
        private CoreGraphics.CGRect viewport;
        /// <summary>
        /// Full buffer dimensions; Draw uses totalWidth as the row pitch and both values for the
        /// bounds check.
        /// </summary>
        private int totalWidth;
        private int totalHeight;

        // DrawableId of the most recently presented drawable, so the same
        // drawable is never presented twice.
        private nuint? previousDrawableId = null;

        /// <summary>
        /// Null until an Initialize call succeeds; Draw uploads nothing while it is null.
        /// </summary>
        public IMemoryBuffer MemoryBuffer { get; private set; }

        /// <summary>
        /// Reports false, so pixels always reach the GPU through the copy in Draw.
        /// </summary>
        public bool SupportsSurfaceBackedBuffers => false;


        /// <summary>
        /// Starts with an 800×600 frame on the device chosen by the low-power option. The three
        /// setup calls must stay in this order.
        /// </summary>
        public ViewportMetalRendererView()
            : base(new CoreGraphics.CGRect(0, 0, 800, 600), MetalRendererHelper.GetMetalDevice(OptionManager.Options.FavorLowPowerGPU))
        {
            InitializeMetal();
            InitializeShaders();
            InitializeBuffers();
        }

        /// <summary>
        /// These constructors skip the Metal setup, so the queue, pipeline and buffers stay null on
        /// instances created through them.
        /// </summary>
        public ViewportMetalRendererView(NSCoder coder) : base(coder) { }
        public ViewportMetalRendererView(CoreGraphics.CGRect frameRect, IMTLDevice device) : base(frameRect, device) { }
        protected internal ViewportMetalRendererView(NativeHandle handle) : base(handle) { }
        protected ViewportMetalRendererView(NSObjectFlag t) : base(t) { }

        /// <summary>
        /// Uses the whole buffer as the viewport; for example, 1920×1080 gives a viewport of
        /// (0,0,1920,1080).
        /// </summary>
        public void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight)
        {
            Initialize(memoryBuffer, newWidth, newHeight,
                new CoreGraphics.CGRect(0, 0, (nfloat)newWidth, (nfloat)newHeight));
        }

        /// <summary>
        /// Allocates a frameTexture that covers only <paramref name="viewportRect"/> of the
        /// remote display (total size = <paramref name="bufferTotalWidth"/> ×
        /// <paramref name="bufferTotalHeight"/> pixels).
        /// RegionUpdated(rect) must then receive coordinates in the remote display space;
        /// regions outside the viewport are silently ignored.
        /// </summary>
        public void Initialize(IMemoryBuffer memoryBuffer, int bufferTotalWidth, int bufferTotalHeight, CoreGraphics.CGRect viewportRect)
        {
            // Cleared first, so every early return below leaves the view with no buffer and
            // nothing to upload.
            MemoryBuffer = null;
            if (memoryBuffer == null) return;
            // The old texture is released even if the new viewport turns out to be empty; Draw
            // then returns early until a later Initialize succeeds.
            if (frameTexture != null)
            {
                frameTexture.Dispose();
                frameTexture = null;
            }

            viewport = viewportRect;
            totalWidth = bufferTotalWidth;
            totalHeight = bufferTotalHeight;

            // Fractional sizes are truncated, so a width of 100.7 becomes 100.
            int texW = (int)viewportRect.Width;
            int texH = (int)viewportRect.Height;

            if (texW < 1 || texH < 1)
                return; // No visible area yet

            var desc = new MTLTextureDescriptor
            {
                PixelFormat = MTLPixelFormat.BGRA8Unorm,
                Width = (nuint)texW,
                Height = (nuint)texH,
                MipmapLevelCount = MetalRendererHelper.MipLevelCount(texW, texH),
            };

            // Set only after the size check passes, together with the new texture.
            MemoryBuffer = memoryBuffer;
            frameTexture = Device.CreateTexture(desc);
            UpdateUniforms();

            // Drawing is driven by the caller via SetNeedsDisplay().
            Paused = true;
            EnableSetNeedsDisplay = true;
        }

        /// <summary>
        /// Notifies the renderer that pixels at rect have been written to the
        /// memory buffer and need to be re-uploaded to the GPU texture.
        /// rect must be in the same coordinate space as the width/height passed
        /// to Initialize (pixel coordinates).
        /// </summary>
        public void RegionUpdated(CoreGraphics.CGRect rect)
        {
            // Intersect with the viewport so only the visible slice is uploaded.
            CoreGraphics.CGRect inter = CoreGraphics.CGRect.Intersect(rect, viewport);
            // For example, a viewport of (100,50,400,300) and a rect of (80,60,50,20) intersect as
            // (100,60,30,20), which becomes the local rect (0,10,30,20).
            if (inter.IsEmpty) return; // Region lives entirely outside our viewport

            // Translate to local texture space (origin = viewport top-left).
            var localRect = new CoreGraphics.CGRect(
                inter.X - viewport.X,
                inter.Y - viewport.Y,
                inter.Width,
                inter.Height);

            lock (updateRectLock)
            {
                // Updates between draws merge into one bounding box, so two far-apart small
                // regions cause the unchanged pixels between them to be uploaded too.
                updateRect = updateRect.IsEmpty ? localRect : CoreGraphics.CGRect.Union(updateRect, localRect);
            }
        }

        public override void Draw()
        {
            // Base drawing runs first; if the early return below fires, only that base drawing
            // happens.
            base.Draw();

            if (Window == null || frameTexture == null)
            {
                return;
            }

            bool dirtyUpdate = false;

            if (MemoryBuffer != null)
            {
                CoreGraphics.CGRect rect;
                lock (updateRectLock)
                {
                    // The rectangle is read and cleared in one locked step, so regions reported
                    // during the upload are kept for the next Draw.
                    rect = updateRect;
                    updateRect = CoreGraphics.CGRect.Empty;
                }

                if (!rect.IsEmpty)
                {
                    // The viewport origin is added back to convert the local rect into buffer
                    // coordinates for the source offset.
                    int vx = (int)viewport.X;
                    int vy = (int)viewport.Y;

                    int x = (int)rect.X;
                    int y = (int)rect.Y;
                    int w = (int)rect.Width;
                    int h = (int)rect.Height;

                    // Byte offset within the CPU buffer.
                    int offset = ((vy + y) * totalWidth + (vx + x)) * 4;
                    // Compute in long to catch overflow from corrupt coordinate values
                    // before any implicit C# int conversion.
                    long lastByteOffset = offset + ((long)(h - 1) * totalWidth + w) * 4L;

                    // With totalWidth 1920, viewport origin (100,50) and rect (0,10,30,20), offset
                    // is ((50+10)*1920+100)*4 = 461200, and lastByteOffset is 461200 +
                    // (19*1920+30)*4 = 607240, which must not exceed 1920*totalHeight*4. If the
                    // check fails, the rect has already been cleared, so that region is not
                    // uploaded.
                    if (offset >= 0 && lastByteOffset <= (long)totalWidth * totalHeight * 4L)
                    {
                        unsafe
                        {
                            // The region is in texture coordinates, while bytesPerRow is the full
                            // buffer row, so each source row steps over the whole remote width.
                            frameTexture.ReplaceRegion(
                                new MTLRegion(new MTLOrigin(x, y, 0), new MTLSize(w, h, 1)),
                                0,
                                MemoryBuffer.Handle + offset,
                                bytesPerRow: (nuint)totalWidth * 4);
                        }
                        // Set only when pixels were actually copied; it decides whether mipmaps
                        // are rebuilt.
                        dirtyUpdate = true;
                    }
                }
            }

            using IMTLCommandBuffer commandBuffer = commandQueue?.CommandBuffer();

            // Null when no queue exists, and then nothing is encoded or presented.
            if (commandBuffer != null)
            {
                commandBuffer.Label = "ViewportMetalRendererViewCommandBuffer";

                // Mipmaps are generated in their own command buffer, which is committed before the
                // render buffer on the same queue, so the render samples the updated levels.
                if (dirtyUpdate && frameTexture?.MipmapLevelCount > 1)
                {
                    using IMTLCommandBuffer blitCommandBuffer = commandQueue.CommandBuffer();
                    using var blitEncoder = blitCommandBuffer.CreateBlitCommandEncoder(new MTLBlitPassDescriptor());
                    blitEncoder.GenerateMipmapsForTexture(frameTexture);
                    blitEncoder.EndEncoding();
                    blitCommandBuffer.Commit();
                }

                // Null when no drawable is available, and then this pass draws nothing.
                MTLRenderPassDescriptor renderPassDescriptor = CurrentRenderPassDescriptor;
                if (renderPassDescriptor != null)
                {
                    CGSize drawableSize = DrawableSize;

                    IMTLRenderCommandEncoder encoder = commandBuffer.CreateRenderCommandEncoder(renderPassDescriptor);
                    // Without an encoder, the frame is dropped and the command buffer is never
                    // committed.
                    if (encoder == null) return;

                    encoder.Label = "ViewportMetalRendererViewRenderCommandEncoder";

                    // Covers the whole drawable in pixels.
                    encoder.SetViewport(new MTLViewport
                    {
                        OriginX = 0.0,
                        OriginY = 0.0,
                        Width = drawableSize.Width,
                        Height = drawableSize.Height,
                        ZNear = -1.0,
                        ZFar = 1.0
                    });
                    encoder.SetRenderPipelineState(pipelineState);
                    unsafe
                    {
                        // Vertices go in buffer slot 0, which matches BufferIndex 0 in the vertex
                        // descriptor; the uniforms go in slot 1. The shader arguments must use the
                        // same indices.
                        encoder.SetVertexBuffer(vertexBuffer, 0, 0);
                    }
                    unsafe
                    {
                        encoder.SetVertexBuffer(uniformsBuffer, 0, 1);
                    }
                    encoder.SetFragmentTexture(frameTexture, 0);
                    // Six vertices make two triangles.
                    encoder.DrawPrimitives(MTLPrimitiveType.Triangle, 0, (nuint)vertices.Length);
                    encoder.EndEncoding();

                    // A drawable whose id matches the last one presented is skipped, and the
                    // encoded work is then not committed.
                    if (CurrentDrawable is { } drawable &&
                        drawable.DrawableId != previousDrawableId)
                    {
                        previousDrawableId = drawable.DrawableId;
                        commandBuffer.PresentDrawable(drawable);
                        commandBuffer.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Metal objects are released only when disposing; MemoryBuffer is cleared in both cases,
        /// but only the reference is dropped here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                frameTexture?.Dispose();
                frameTexture = null;
                vertexBuffer?.Dispose();
                vertexBuffer = null;
                uniformsBuffer?.Dispose();
                uniformsBuffer = null;
                pipelineState?.Dispose();
                pipelineState = null;
                fragmentProgram?.Dispose();
                fragmentProgram = null;
                vertexProgram?.Dispose();
                vertexProgram = null;
                commandQueue?.Dispose();
                commandQueue = null;
                defaultLibrary?.Dispose();
                defaultLibrary = null;
            }
            MemoryBuffer = null;
            base.Dispose(disposing);
        }

        private void InitializeBuffers()
        {
            vertexBuffer = Device.CreateBuffer(vertices, MTLResourceOptions.CpuCacheModeDefault);
            // Sized with Marshal.SizeOf, so it matches the marshalled FrameUniforms layout used by
            // UpdateUniforms.
            uniformsBuffer = Device.CreateBuffer((nuint)Marshal.SizeOf(typeof(FrameUniforms)), MTLResourceOptions.CpuCacheModeDefault);

            // Assumes each vertex takes 16 bytes with a second float2 at byte 8. This must match
            // the MetalVertex layout and the shader's vertex inputs.
            var vertexDescriptor = new MTLVertexDescriptor();
            vertexDescriptor.Attributes[0].Format = MTLVertexFormat.Float2;
            vertexDescriptor.Attributes[0].Offset = 0;
            vertexDescriptor.Attributes[0].BufferIndex = 0;
            vertexDescriptor.Attributes[1].Format = MTLVertexFormat.Float2;
            vertexDescriptor.Attributes[1].Offset = 8;
            vertexDescriptor.Attributes[1].BufferIndex = 0;
            vertexDescriptor.Layouts[0].StepRate = 1;
            vertexDescriptor.Layouts[0].StepFunction = MTLVertexStepFunction.PerVertex;
            vertexDescriptor.Layouts[0].Stride = 16;

            var pipelineDescriptor = new MTLRenderPipelineDescriptor
            {
                Label = "ViewportMetalRendererViewRenderPipeline",
                VertexFunction = vertexProgram,
                FragmentFunction = fragmentProgram,
                VertexDescriptor = vertexDescriptor,
            };
            // The pipeline's colour format must equal the view's drawable format, or render passes
            // on its drawables won't match the pipeline.
            pipelineDescriptor.ColorAttachments[0].PixelFormat = ColorPixelFormat;

            pipelineState = Device.CreateRenderPipelineState(pipelineDescriptor, out NSError error);
            if (pipelineState == null)
            {
                // A failed pipeline throws, so the default constructor fails and no view is
                // returned.
                throw new Exception("Metal pipeline could not be created: " + error.LocalizedDescription);
            }
        }

        private void InitializeMetal()
        {
            commandQueue = Device.CreateCommandQueue();
            defaultLibrary = Device.CreateDefaultLibrary();

            ClearColor = new MTLClearColor(0d, 0d, 0d, 1.0d);
            // Paused together with EnableSetNeedsDisplay means Draw runs only when display is
            // requested.
            Paused = true;
            EnableSetNeedsDisplay = true;
        }

        private void InitializeShaders()
        {
            // These names must match the functions compiled into the app's default Metal library.
            fragmentProgram = defaultLibrary.CreateFunction("fragmentMain");
            vertexProgram = defaultLibrary.CreateFunction("vertexMain");
        }

        private void UpdateUniforms()
        {
            // Bottom is 1 and top is 0, so y grows downward: texture row 0 is drawn at the top of
            // the view.
            projectionMatrix = Matrix4.CreateOrthographicOffCenter(0f, 1f, 1f, 0f, -1f, 1f);
            // Reads the current struct, replaces only the projection, and writes it back, so the
            // other FrameUniforms fields keep their values.
            var uniforms = Marshal.PtrToStructure<FrameUniforms>(uniformsBuffer.Contents);
            uniforms.projection = projectionMatrix;
            Marshal.StructureToPtr(uniforms, uniformsBuffer.Contents, true);
        }
    }
}
