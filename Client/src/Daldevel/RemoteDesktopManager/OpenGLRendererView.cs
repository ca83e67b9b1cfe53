/*
 * Shows a pixel buffer in an OpenGL view by copying it into a 2D texture and drawing one textured
 * quad over the view's pixel area. Initialize swaps in a new buffer and deletes the texture. The
 * next RegionUpdated then rebuilds the texture from the whole buffer through InitTexture, and
 * later calls upload only the changed rectangle. The buffer's Lock object keeps a swap from
 * overlapping an upload that reads the buffer's memory, and DrawRect draws nothing until a texture
 * exists.
 */
using System;
using Foundation;
using AppKit;
using OpenGL;
using OpenTK;
using CoreGraphics;
using Daldevel.RemoteConnections;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("OpenGLRendererView")]
    public class OpenGLRendererView : NSOpenGLView, IRendererView
    {
        int cachedHeight;
        int cachedWidth;
        /// <summary>
        /// A value of -1 means no texture exists yet. The update and draw paths test for it to
        /// decide whether to rebuild the texture or skip drawing.
        /// </summary>
        int texHandle = -1;
        IMemoryBuffer memoryBuffer;

        public OpenGLRendererView ()
        {
            ;
        }

        public IMemoryBuffer MemoryBuffer
        {
            get { return memoryBuffer; }
            private set { memoryBuffer = value; }
        }

        /// <summary>
        /// The buffer is swapped while holding the old buffer's lock, so any upload still reading
        /// the old memory finishes before that memory is disposed. The texture is deleted so that
        /// it is rebuilt at the new width and height.
        /// </summary>
        public void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight) {
            if (MemoryBuffer != null) {
                var old = MemoryBuffer;

                lock (old.Lock) {
                    MemoryBuffer = memoryBuffer;
                }

                old.Dispose ();
            }
            else {
                MemoryBuffer = memoryBuffer;
            }

            cachedWidth = newWidth;
            cachedHeight = newHeight;

            if (texHandle != -1)
            {
                GL.DeleteTexture(texHandle);
                texHandle = -1;
            }
        }
            
        public void RegionUpdated (CGRect rect)
        {
            // GL calls need this view's context, so the upload is queued on the main thread. rect
            // is given in buffer pixels.
            BeginInvokeOnMainThread(() => {
                UpdateTextureWithCachedImage(rect);    
            });
        }

        /// <summary>
        /// Creates the texture if it is missing and uploads the whole buffer, cachedWidth by
        /// cachedHeight, as BGRA bytes. It returns true once a texture handle exists.
        /// </summary>
        public bool InitTexture ()
        {
            lock (MemoryBuffer.Lock) {
                if (texHandle == -1)
                {
                    texHandle = GL.GenTexture();
                }

                GL.ActiveTexture(TextureUnit.Texture0);
                GL.BindTexture(TextureTarget.Texture2D, texHandle);
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, cachedWidth, cachedHeight, 0, OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, MemoryBuffer.Handle);
                // Linear filtering applies when the image is shrunk and nearest when it is
                // enlarged. Clamping keeps edge texels from wrapping to the opposite side.
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Linear);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Nearest);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)All.ClampToEdge);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)All.ClampToEdge);
                GL.BindTexture(TextureTarget.Texture2D, 0);
            }

            return texHandle != -1;
        }

        public override void DrawRect (CGRect dirtyRect)
        {
            if (CanDraw ()) {
                if (OpenGLContext != null) {
                    base.DrawRect(dirtyRect);
                    if (texHandle != -1)
                    {
                        OpenGLContext.MakeCurrentContext();

                        // Frame is in points. At a backing scale of 2, an 800×600 frame gives a
                        // 1600×1200 pixel viewport.
                        nfloat scaleFactor = 1;
                        if (Window != null)
                        {
                            if (Window.Screen != null)
                            {
                                scaleFactor = Window.Screen.BackingScaleFactor;
                            }
                        }

                        GL.Viewport(0, 0, (int)(Frame.Width * scaleFactor), (int)(Frame.Height * scaleFactor));

                        GL.ClearColor(1,1,1, 1);
                        GL.Clear(ClearBufferMask.ColorBufferBit);

                        // Because bottom is the height and top is 0, y grows downward. The origin
                        // is therefore top-left, matching buffer row 0 at texture coordinate 0.
                        Matrix4 m = Matrix4.CreateOrthographicOffCenter(0.0f, (float)(Frame.Width*scaleFactor), (float)(Frame.Height*scaleFactor), 0.0f, 1.0f, -1.0f);
                        GL.MatrixMode(MatrixMode.Projection);
                        GL.LoadIdentity();
                        GL.LoadMatrix(ref m);
                        GL.MatrixMode(MatrixMode.Modelview);
                        GL.LoadIdentity();
                        GL.Enable(EnableCap.Texture2D);
                        GL.ActiveTexture(TextureUnit.Texture0);
                        GL.BindTexture(TextureTarget.Texture2D, texHandle);
                        GL.Color4(1.0f, 1.0f, 1.0f, 1.0f);
                        // Each texture corner is mapped to the matching viewport corner, so the
                        // whole texture stretches over the view.
                        GL.Begin(BeginMode.Quads);
                        GL.TexCoord2(0.0f, 0.0f);
                        GL.Vertex2(0f, 0f);
                        GL.TexCoord2(0.0f, 1.0f);
                        GL.Vertex2(0f, (float)(Frame.Height*scaleFactor));
                        GL.TexCoord2(1.0f, 1.0f);
                        GL.Vertex2((float)(Frame.Width*scaleFactor), (float)(Frame.Height*scaleFactor));
                        GL.TexCoord2(1.0f, 0.0f);
                        GL.Vertex2((float)(Frame.Width*scaleFactor), 0f);
                        GL.End();
                        GL.BindTexture(TextureTarget.Texture2D, 0);
                        GL.Flush();
                    }
                }   
            }
        }

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);
            if (MemoryBuffer != null) {
                MemoryBuffer.Dispose ();
                MemoryBuffer = null;
            }

            if (texHandle > 0)
            {
                GL.DeleteTexture(texHandle);
            }
        }

        /// <summary>
        /// If no texture exists yet, the whole buffer is uploaded and the method returns, since
        /// that upload already contains rect.
        /// </summary>
        void UpdateTextureWithCachedImage(CGRect rect)
        {
            var context = OpenGLContext;

            if (context == null || MemoryBuffer == null || MemoryBuffer.Handle == IntPtr.Zero)
            {
                return;
            }

            context.MakeCurrentContext();

            if (texHandle == -1)
            {
                InitTexture();
                return;
            }

            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, texHandle);

            var buffer = MemoryBuffer;
            lock (buffer.Lock)
            {
                // This is checked again inside the lock because Initialize may have swapped the
                // buffer after it was read above.
                if (buffer == MemoryBuffer && buffer.Handle != IntPtr.Zero)
                {
                    var handle = buffer.Handle;
                    // This is the byte offset of the rect's top-left pixel. For example, with
                    // width 1024 and a rect at (10, 2), it is (10 + 2·1024)·4 = 8232.
                    var skippedPixels = (nint)(rect.X + rect.Y * cachedWidth) * (nint)4;
                    var startHeight = (nint) handle + skippedPixels;
                    // UnpackRowLength tells GL that source rows are cachedWidth pixels long, so
                    // each row of the sub-rectangle is read from the next full buffer row. It is
                    // reset to 0 afterwards so that later uploads read tightly packed rows.
                    GL.PixelStore(PixelStoreParameter.UnpackRowLength, cachedWidth);
                    GL.TexSubImage2D (TextureTarget.Texture2D, 0, (int) rect.X, (int) rect.Y, (int) rect.Width, (int) rect.Height, OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, (IntPtr)startHeight);
                    GL.PixelStore(PixelStoreParameter.UnpackRowLength, 0);
                }
            }
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }
    }
}
