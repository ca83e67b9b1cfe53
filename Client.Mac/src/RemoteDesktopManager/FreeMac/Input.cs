/*
 * Two macOS views show a remote desktop frame buffer and forward keyboard and mouse input: one
 * draws with legacy OpenGL and the other with Metal. Both pass input, resize, cursor and IPC
 * exception events to a SandboxedFreeRDPViewMirror, which supplies DesktopWidth, DesktopHeight,
 * Buffer and DoRedraw. The OpenGL view uploads the whole buffer into a texture on each DrawRect
 * and draws it as a quad that fills the viewport. The Metal view collects dirty rectangles from
 * SetNeedsDisplayInRect, and Draw uploads and renders only while that region is non-empty. Both
 * views reset keyboard state when an NSOpenGLContextDidChangeNotification arrives, and remove that
 * observer on dispose.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using CoreGraphics;
using Client;
using OpenGL;
using Metal;
using System.Runtime.InteropServices;
using MetalKit;
using OpenTK;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.FreeMac
{
    /// <summary>
    /// OpenGL-backed desktop view that draws the mirror's pixel buffer through fixed-function GL
    /// calls and hands every input event to the mirror.
    /// </summary>
    internal class SandboxedFreeRDPOpenGLView : NSOpenGLView, ISandboxedFreeRDPView, INSView
    {
        /// <summary>
        /// Zero means no texture exists; DrawRect creates one lazily and ClearGLTexture deletes it
        /// and sets this back to zero.
        /// </summary>
        private uint TextureID;
        private SandboxedFreeRDPViewMirror mirror;
        /// <summary>
        /// Token returned by AddObserver, kept so Dispose can unregister the same observer.
        /// </summary>
        private NSObject OpenGLContextDidChangeNotification;

        internal SandboxedFreeRDPOpenGLView(SandboxedFreeRDPController baseController)
        {
            mirror = new SandboxedFreeRDPViewMirror(this, baseController);

            OpenGLContextDidChangeNotification = NSNotificationCenter.DefaultCenter.AddObserver((NSString)"NSOpenGLContextDidChangeNotification", HandleOnOpenGLContextDidChange);
        }

        private void HandleOnOpenGLContextDidChange(NSNotification notification)
        {
            mirror.ResetKeyboardState();
        }

        /// <summary>
        /// Handlers are attached straight to the mirror's event, so the mirror raises them and this
        /// view keeps no list of its own.
        /// </summary>
        public event IpcExceptionHandler OnIpcException
        {
            add
            {
                mirror.OnIpcException += value;
            }
            remove
            {
                mirror.OnIpcException -= value;
            }
        }

        public void PrepareImage(CGRect dirtyRect)
        {
            // Deleting the texture makes the next DrawRect generate a fresh texture object and set
            // its filter parameters again.
            if (mirror.DoRedraw == true)
            {
                ClearGLTexture();
            }
        }

        public void SmartResize()
        {
            mirror.RDPClient_Resize();
        }

        public override void PrepareOpenGL()
        {
            // The context is made current here and again in DrawRect, because the GL calls there
            // act on whichever context is current.
            OpenGLContext.MakeCurrentContext();
        }

        public override bool ResignFirstResponder()
        {
            // Keyboard state is cleared before focus is given up, while the base call still
            // decides the return value.
            mirror.ResetKeyboardState();
            return base.ResignFirstResponder();
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            // Drawing is skipped when AppKit reports the view cannot draw or no context exists
            // yet, so no GL call runs without a current context.
            if (CanDraw() == false)
            {
                return;
            }

            if (OpenGLContext == null)
            {
                return;
            }

            OpenGLContext.MakeCurrentContext();

            // Bounds are in points and the viewport needs pixels; for example, 800x600 bounds on a
            // screen with scale 2 give a 1600x1200 viewport. Without a window or screen the scale
            // stays 1.
            nfloat scale = 1;
            if (Window != null)
            {
                if (Window.Screen != null)
                {
                    scale = Window.Screen.BackingScaleFactor;
                }
            }

            // The texture is created once and reused: magnification uses nearest sampling and
            // minification uses linear sampling.
            if (TextureID == 0)
            {
                GL.GenTextures(1, out TextureID);
                GL.BindTexture(TextureTarget.Texture2D, TextureID);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            }

            GL.BindTexture(TextureTarget.Texture2D, TextureID);
            // The whole desktop is uploaded on every draw, DesktopWidth * DesktopHeight * 4 bytes
            // of BGRA data stored as RGBA, whatever dirty rectangle was requested.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, mirror.DesktopWidth, mirror.DesktopHeight, 0, PixelFormat.Bgra, PixelType.UnsignedByte, mirror.Buffer);

            GL.Viewport(0, 0, (int)(Bounds.Width * scale), (int)(Bounds.Height * scale));
            GL.Clear(ClearBufferMask.ColorBufferBit);
            GL.ClearColor(0, 0, 0, 0);

            GL.Enable(EnableCap.Texture2D);
            GL.LoadIdentity();
            // The quad spans clip space from -1 to 1. Texture t is flipped against y, so the first
            // buffer row (t = 0) lands at y = +1, the top of the view.
            GL.Begin(BeginMode.Quads);
            {
                GL.TexCoord2(0, 1);
                GL.Vertex3(-1, -1, 0.0);

                GL.TexCoord2(1, 1);
                GL.Vertex3(1, -1, 0.0);

                GL.TexCoord2(1, 0);
                GL.Vertex3(1, 1, 0.0);

                GL.TexCoord2(0, 0);
                GL.Vertex3(-1, 1, 0.0);
            }
            GL.End();

            // Flush only submits the queued commands; no buffer swap is done here.
            GL.Flush();
        }

        [Export("resetCursorRects")]
        public override void ResetCursorRects()
        {
            // When AppKit rebuilds cursor rectangles, the mirror is asked to apply the remote
            // cursor again.
            mirror.RDPClient_CursorActive();
        }

        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override bool PerformKeyEquivalent(NSEvent theEvent)
        {
            // Shortcuts that the shortcut manager filters are left to the normal AppKit path
            // instead of being sent to the remote session.
            if (Daldevel.RemoteDesktopManager.Services.ShortcutManager.IsFilteredEvent(theEvent))
            {
                return base.PerformKeyEquivalent(theEvent);
            }

            // While this view has focus, key equivalents such as Command combinations go to the
            // remote session, and returning true stops AppKit from handling them further.
            if (this.IsFirstResponder())
            {
                mirror.HandleKeyboardState(theEvent);
                return true;
            }
            var result = base.PerformKeyEquivalent(theEvent);
            return result;
        }

        public override void KeyDown(NSEvent theEvent)
        {
            mirror.HandleKeyboardState(theEvent);
        }

        public override void KeyUp(NSEvent theEvent)
        {
            mirror.ProcessKeyUp(theEvent);
        }

        public override void FlagsChanged(NSEvent theEvent)
        {
            mirror.ProcessFlagsChanged(theEvent);
        }

        public override void MouseDown(NSEvent theEvent)
        {
            mirror.HandleOnMouseDown(theEvent);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            mirror.HandleOnMouseDragged(theEvent);
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            mirror.HandleOnMouseMove(theEvent);
        }

        public override void MouseUp(NSEvent theEvent)
        {
            mirror.HandleOnMouseUp(theEvent);
        }

        public override void OtherMouseDown(NSEvent theEvent)
        {
            mirror.HandleOnOtherMouseDown(theEvent);
        }

        public override void OtherMouseDragged(NSEvent theEvent)
        {
            mirror.HandleOnOtherMouseDragged(theEvent);
        }

        public override void OtherMouseUp(NSEvent theEvent)
        {
            mirror.HandleOnOtherMouseUp(theEvent);
        }

        public override void RightMouseDown(NSEvent theEvent)
        {
            mirror.HandleOnRightMouseDown(theEvent);
        }

        public override void RightMouseDragged(NSEvent theEvent)
        {
            mirror.HandleOnRightMouseDragged(theEvent);
        }

        public override void RightMouseUp(NSEvent theEvent)
        {
            mirror.HandleOnRightMouseUp(theEvent);
        }

        public override void ScrollWheel(NSEvent theEvent)
        {
            mirror.HandleOnMouseScrollWheel(theEvent);
        }

        public override void ViewDidEndLiveResize()
        {
            // The resize is sent once, when the live resize ends, not on every intermediate frame.
            SmartResize();
        }

        protected override void Dispose(bool disposing)
        {
            // The observer is removed whether or not disposing is true, so the notification center
            // never calls the handler of a disposed view.
            NSNotificationCenter.DefaultCenter.RemoveObserver(OpenGLContextDidChangeNotification);
            if (disposing)
            {
                mirror.Dispose();
                ClearGLTexture();
            }

            base.Dispose(disposing);
        }

        private void ClearGLTexture()
        {
            // The zero check lets this run repeatedly, from PrepareImage and Dispose, without
            // deleting texture name zero.
            if (TextureID > 0)
            {
                GL.DeleteTexture(TextureID);
                TextureID = 0;
            }
        }
    }

    /// <summary>
    /// Metal-backed desktop view: it tracks the dirty region under a lock, uploads the mirror's
    /// buffer into a BGRA texture and draws it with a two-triangle pipeline.
    /// </summary>
    internal class SandboxedFreeRDPMetalView : MTKView, Client.ISandboxedFreeRDPView, INSView
    {
        private readonly NSObject OpenGLContextDidChangeNotification;
        private readonly SandboxedFreeRDPViewMirror mirror;

        private IMTLCommandQueue CommandQueue;
        private IMTLLibrary Library;
        private IMTLFunction _triangleFragmentProgram;
        /// <summary>
        /// Guards texture uploads. Draw takes this lock and then pixelLock inside it; keep that
        /// order, or make pixelLock the only lock held, to avoid deadlock.
        /// </summary>
        private readonly object textureLock = new object();
        private IMTLTexture Texture;
        private IMTLRenderPipelineState _pipelineState;
        private Matrix4 ModelMatrix;
        private IMTLBuffer BufferOut;
        /// <summary>
        /// Guards DirtyRect, which SetNeedsDisplayInRect writes and which Draw and
        /// MetalPerformOperations read or reset.
        /// </summary>
        private readonly object pixelLock = new object();
        /// <summary>
        /// Empty means nothing needs drawing, and Draw returns early.
        /// </summary>
        private CGRect DirtyRect = CGRect.Empty;

        /// <summary>
        /// Two float2 fields, 16 bytes in all, matching the vertex descriptor: position at offset
        /// 0, texture coordinate at offset 8, stride SizeOf&lt;Vertex&gt;.
        /// </summary>
        private struct Vertex
        {
            public readonly OpenTK.Vector2 Position;
            public readonly OpenTK.Vector2 TexCoord;

            public Vertex(
                OpenTK.Vector2 position,
                OpenTK.Vector2 texCoord)
            {
                this.Position = position;
                this.TexCoord = texCoord;
            }

            public Vertex(
                float x,
                float y,
                float u,
                float v)
                : this(new OpenTK.Vector2(x, y), new OpenTK.Vector2(u, v))
            {
            }

            /// <summary>
            /// The position is reused as the texture coordinate, so the unit-square corners also
            /// sample the texture from 0 to 1.
            /// </summary>
            public Vertex(float x, float y) : this(x, y, x, y)
            {
            }
        };

        /// <summary>
        /// Two triangles cover the unit square (0,0)-(1,1); UpdateUniforms supplies the matrix that
        /// maps this square to clip space.
        /// </summary>
        static readonly Vertex[] Vertices = new Vertex[]
        {
            new Vertex(    0,    0),
            new Vertex(    1,    0),
            new Vertex(    1,    1),

            new Vertex(    0,    0),
            new Vertex(    1,    1),
            new Vertex(    0,    1),
        };

        /// <summary>
        /// Copied byte for byte into BufferOut, which is bound as vertex buffer 1.
        /// </summary>
        private struct OutUniforms
        {
            public OpenTK.Matrix4 ModelMatrix;
        };

        private IMTLBuffer BufferIn;
        private IMTLFunction _triangleVertexProgram;

        /// <summary>
        /// Order matters: InitializeMetal creates the Library that InitializeShaders looks
        /// functions up in, and InitializeBuffers needs those functions to build the pipeline.
        /// </summary>
        public SandboxedFreeRDPMetalView(SandboxedFreeRDPController baseController) : base(new CGRect(0, 0, 800, 600), MTLDevice.SystemDefault)
        {
            mirror = new SandboxedFreeRDPViewMirror(this, baseController);
            OpenGLContextDidChangeNotification = NSNotificationCenter.DefaultCenter.AddObserver((Foundation.NSString) "NSOpenGLContextDidChangeNotification", HandleOnOpenGLContextDidChange);

            InitializeMetal();
            InitializeShaders();
            InitializeBuffers();
        }

        private void HandleOnOpenGLContextDidChange(NSNotification notification)
        {
            mirror.ResetKeyboardState();
        }

        public event IpcExceptionHandler OnIpcException
        {
            add
            {
                mirror.OnIpcException += value;
            }
            remove
            {
                mirror.OnIpcException -= value;
            }
        }

        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override void Draw()
        {
            base.Draw();

            if (Window == null)
            {
                return;
            }

            // Nothing can be uploaded until the mirror reports a non-zero desktop size.
            if (mirror.DesktopWidth == 0 || mirror.DesktopHeight == 0)
            {
                return;
            }

            CGRect dirtyRect;
            // The rectangle is copied under the lock, so the checks below work on a stable value.
            lock (pixelLock)
            {
                dirtyRect = DirtyRect;
            }

            // With no dirty region the frame is skipped: nothing is uploaded, encoded or
            // presented.
            if (dirtyRect.IsEmpty)
            {
                return;
            }

            // RecreateTexture leaves Texture null when the desktop size is below 1, so the second
            // check stops the draw in that case.
            if (Texture == null)
            {
                RecreateTexture();

                if (Texture == null)
                {
                    return;
                }
            }

            UpdateUniforms();

            lock (textureLock)
            {
                // The dirty rect is cleared before the upload, so a region marked dirty while the
                // upload runs stays set for the next draw.
                lock (pixelLock)
                {
                    DirtyRect = CGRect.Empty;
                }

                // The full desktop is uploaded, not just the dirty part, with Texture.Width * 4
                // bytes per row for BGRA8.
                Texture.ReplaceRegion(
                    new MTLRegion(
                        new MTLOrigin(0, 0, 0),
                        new MTLSize(mirror.DesktopWidth, mirror.DesktopHeight, 1)), 0, mirror.Buffer, (nuint)(Texture.Width * 4));
            }

            MetalPerformOperations();
        }

        private void MetalPerformOperations()
        {
            // A null command buffer ends the frame with nothing committed; the dirty rect has
            // already been cleared.
            IMTLCommandBuffer commandBuffer = CommandQueue.CommandBuffer();

            if (commandBuffer == null)
            {
                return;
            }

            commandBuffer.Label = "syncronize resource";

            // With no render pass descriptor nothing is drawn; the else branch marks the whole
            // bounds dirty so a later Draw tries again.
            var renderPassDescriptor = CurrentRenderPassDescriptor;

            if (renderPassDescriptor != null)
            {
                nfloat scale = 1;
                if (Window != null)
                {
                    if (Window.Screen != null)
                    {
                        scale = Window.Screen.BackingScaleFactor;
                    }
                }

                IMTLRenderCommandEncoder encoder = commandBuffer.CreateRenderCommandEncoder(renderPassDescriptor);
                if (encoder == null)
                {
                    return;
                }
                encoder.Label = "Privateresource";

                // The viewport is sized in pixels with the same backing-scale rule as the OpenGL
                // view, and depth runs from -1 to 1.
                encoder.SetViewport(new MTLViewport(0, 0, Bounds.Width * scale, Bounds.Height * scale, -1, 1));

                encoder.SetRenderPipelineState(_pipelineState);
                // Index 0 holds the vertices, matching the descriptor's BufferIndex 0; index 1
                // holds the uniforms, and both must agree with the shader's buffer arguments.
                encoder.SetVertexBuffer(BufferIn, 0, 0);
                encoder.SetVertexBuffer(BufferOut, 0, 1);

                encoder.SetFragmentTexture(Texture, 0);

                // Six vertices make the two triangles of the unit square.
                encoder.DrawPrimitives(MTLPrimitiveType.Triangle, 0, (nuint)Vertices.Length);

                encoder.EndEncoding();


                if (CurrentDrawable != null)
                {
                    commandBuffer.PresentDrawable(CurrentDrawable);
                }
            }
            else
            {
                lock (pixelLock)
                {
                    if (DirtyRect.IsEmpty)
                    {
                        DirtyRect = Bounds;
                    }
                }
            }
            // The buffer is committed on both branches; in the else branch it holds no encoded
            // work.
            commandBuffer.Commit();
        }
        /// <summary>
        /// Drops any old texture and builds one sized to the current desktop. PrepareImage calls it
        /// when the mirror asks for a redraw, and Draw calls it when no texture exists.
        /// </summary>
        private void RecreateTexture()
        {
            if (Texture != null)
            {
                Texture.Dispose();
                Texture = null;
            }

            // A width or height below 1 leaves Texture null, and Draw checks for that.
            if (mirror.DesktopWidth < 1 || mirror.DesktopHeight < 1)
            {
                return;
            }

            MTLTextureDescriptor textureDesc = new MTLTextureDescriptor { PixelFormat = MTLPixelFormat.BGRA8Unorm, Width = (nuint)mirror.DesktopWidth, Height = (nuint)mirror.DesktopHeight };
            Texture = Device.CreateTexture(textureDesc);

            lock (textureLock)
            {
                // Here the row pitch is DesktopWidth * 4; a 1920-pixel-wide desktop, for example,
                // gives 7680 bytes per row.
                Texture.ReplaceRegion(
                    new MTLRegion(
                        new MTLOrigin(0, 0, 0),
                        new MTLSize(mirror.DesktopWidth, mirror.DesktopHeight, 1)),
                    0,
                    mirror.Buffer,
                    (nuint)mirror.DesktopWidth * 4);
            }
        }

        private void InitializeBuffers()
        {
            // The six vertices are copied into a GPU buffer once and never changed.
            BufferIn = Device.CreateBuffer<Vertex>(Vertices, MTLResourceOptions.CpuCacheModeDefault);
            // Sized for one OutUniforms, a single 4x4 float matrix of 64 bytes, and rewritten by
            // UpdateUniforms on each draw.
            BufferOut = Device.CreateBuffer((nuint) Marshal.SizeOf<OutUniforms>(), MTLResourceOptions.CpuCacheModeDefault); 

            MTLVertexDescriptor vertexDescriptor = new MTLVertexDescriptor();
            vertexDescriptor.Attributes[0].Format = MTLVertexFormat.Float2;
            vertexDescriptor.Attributes[0].Offset = 0;
            vertexDescriptor.Attributes[0].BufferIndex = 0;
            vertexDescriptor.Attributes[1].Format = MTLVertexFormat.Float2;
            // The texture coordinate follows the two 4-byte position floats, so its offset is 8.
            vertexDescriptor.Attributes[1].Offset = 8;
            vertexDescriptor.Attributes[1].BufferIndex = 0;
            vertexDescriptor.Layouts[0].StepRate = 1;
            vertexDescriptor.Layouts[0].StepFunction = MTLVertexStepFunction.PerVertex;
            vertexDescriptor.Layouts[0].Stride = (nuint) Marshal.SizeOf<Vertex>();

            MTLRenderPipelineDescriptor pipelineStateDescriptor = new MTLRenderPipelineDescriptor
            {
                Label = "Texturing Pipeline",
                VertexFunction = _triangleVertexProgram,
                FragmentFunction = _triangleFragmentProgram,
                VertexDescriptor = vertexDescriptor
            };

            // The pipeline's color format must match the view's drawable format, or the render
            // pass cannot use the pipeline.
            pipelineStateDescriptor.ColorAttachments[0].PixelFormat = ColorPixelFormat;

            NSError NSError;
            _pipelineState = Device.CreateRenderPipelineState(pipelineStateDescriptor, out NSError);

            // A pipeline failure throws out of the constructor, so no view is created.
            if (_pipelineState == null)
            {
                throw new Exception("Failed to create queue state, error " + NSError.LocalizedDescription);
            }
        }

        private void InitializeShaders()
        {
            // Functions are looked up by name in the app's default Metal library, so these names
            // must match the shader source.
            _triangleFragmentProgram = Library.CreateFunction("fragmentShader");
            _triangleVertexProgram = Library.CreateFunction("vertexShader");
        }

        private void InitializeMetal()
        {
            CommandQueue = Device.CreateCommandQueue();
            Library = Device.CreateDefaultLibrary();

            ClearColor = new MTLClearColor(1, 0, 1, 1);
        }

        private void UpdateUniforms()
        {
            // Left 0, right 1, bottom 1, top 0 maps x from 0..1 to -1..1 and flips y: vertex (0,0)
            // goes to (-1,1), the top-left, and (1,1) goes to (1,-1), so the first buffer row is
            // shown at the top.
            ModelMatrix = Matrix4.CreateOrthographicOffCenter(0, 1, 1, 0, -1, 1);

            // The current buffer contents are read, the matrix replaced, and the struct written
            // back into the same memory.
            var uniforms = Marshal.PtrToStructure<OutUniforms>(BufferOut.Contents);
            uniforms.ModelMatrix = ModelMatrix;
            Marshal.StructureToPtr(uniforms, BufferOut.Contents, true);
        }

        public override void FlagsChanged(NSEvent theEvent)
        {
            mirror.ProcessFlagsChanged(theEvent);
        }

        public override void KeyDown(NSEvent theEvent)
        {
            mirror.HandleKeyboardState(theEvent);
        }

        public override void KeyUp(NSEvent theEvent)
        {
            mirror.ProcessKeyUp(theEvent);
        }

        public override void MouseDown(NSEvent theEvent)
        {
            mirror.HandleOnMouseDown(theEvent);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            mirror.HandleOnMouseDragged(theEvent);
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            mirror.HandleOnMouseMove(theEvent);
        }

        public override void MouseUp(NSEvent theEvent)
        {
            mirror.HandleOnMouseUp(theEvent);
        }

        public override void OtherMouseDown(NSEvent theEvent)
        {
            mirror.HandleOnOtherMouseDown(theEvent);
        }

        public override void OtherMouseDragged(NSEvent theEvent)
        {
            mirror.HandleOnOtherMouseDragged(theEvent);
        }

        public override void OtherMouseUp(NSEvent theEvent)
        {
            mirror.HandleOnOtherMouseUp(theEvent);
        }

        public override bool PerformKeyEquivalent(NSEvent theEvent)
        {
            if (Daldevel.RemoteDesktopManager.Services.ShortcutManager.IsFilteredEvent(theEvent))
            {
                return base.PerformKeyEquivalent(theEvent);
            }
            
            // While focused, key equivalents go to the remote session; otherwise false is returned
            // without calling the base method, so AppKit keeps looking for a handler.
            if (this.IsFirstResponder())
            {
                mirror.HandleKeyboardState(theEvent);
                return true;
            }
            return false;
        }

        public void PrepareImage(CGRect dirtyRect)
        {
            // A new texture picks up a changed desktop size before the next Draw uploads into it.
            if (mirror.DoRedraw == true)
            {
                RecreateTexture();
            }
        }

        [Export("resetCursorRects")]
        public override void ResetCursorRects()
        {
            mirror.RDPClient_CursorActive();
        }

        public override void RightMouseDown(NSEvent theEvent)
        {
            mirror.HandleOnRightMouseDown(theEvent);
        }

        public override void RightMouseDragged(NSEvent theEvent)
        {
            mirror.HandleOnRightMouseDragged(theEvent);
        }

        public override void RightMouseUp(NSEvent theEvent)
        {
            mirror.HandleOnRightMouseUp(theEvent);
        }

        public override void ScrollWheel(NSEvent theEvent)
        {
            mirror.HandleOnMouseScrollWheel(theEvent);
        }

        public override void SetNeedsDisplayInRect(CGRect dirtyRect)
        {
            base.SetNeedsDisplayInRect(dirtyRect);

            // Rectangles accumulate until Draw clears them; for example, (0,0,10,10) joined with
            // (20,20,10,10) gives (0,0,30,30).
            lock (pixelLock)
            {
                if (DirtyRect.IsEmpty)
                {
                    DirtyRect = dirtyRect;
                }
                else
                {
                    DirtyRect = CGRect.Union(DirtyRect, dirtyRect);
                }
            }
        }

        public void SmartResize()
        {
            mirror.RDPClient_Resize();
        }

        public override void ViewDidEndLiveResize()
        {
            SmartResize();
        }

        protected override void Dispose(bool disposing)
        {
            // The observer is removed whether or not disposing is true, as in the OpenGL view.
            NSNotificationCenter.DefaultCenter.RemoveObserver(OpenGLContextDidChangeNotification);
            if (disposing)
            {
                mirror.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
