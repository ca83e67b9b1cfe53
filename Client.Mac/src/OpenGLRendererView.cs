/*
 * Shows a remote screen on the Mac through a single OpenGL texture fed from a shared pixel buffer.
 * Initialize swaps in a new buffer and size and drops the texture. RegionUpdated queues the upload
 * of a changed rectangle onto the main thread. The first upload after a reset sends the whole
 * buffer through InitTexture, and later ones send only the changed sub-rectangle. DrawRect
 * stretches the texture over the view. The buffer's Lock is what keeps an upload from reading a
 * buffer that Initialize is replacing and disposing.
 */
using System;
using System.Threading;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Foundation;
using OpenGL;
using OpenTK;
using TextureUnit = OpenGL.TextureUnit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OpenGLRendererView")]
    public class OpenGLRendererView : NSOpenGLView, IRendererView
    {
        private int height;
        private int width;
        private IMemoryBuffer memoryBuffer;

        /// <summary>
        /// Is -1 while no texture exists, which makes the next paint rebuild it at the current
        /// width and height.
        /// </summary>
        private int screenTexture = -1;

        public OpenGLRendererView()
        {

        }

        public IMemoryBuffer MemoryBuffer
        {
            get => memoryBuffer;
            private set => memoryBuffer = value;
        }

        /// <summary>
        /// The swap happens under the old buffer's lock, so an upload already holding that lock
        /// finishes before the old buffer is disposed. The texture is deleted so the next upload
        /// recreates it at the new size.
        /// </summary>
        public void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight)
        {
            if (MemoryBuffer != null)
            {
                var old = MemoryBuffer;

                lock (old.Lock)
                {
                    MemoryBuffer = memoryBuffer;
                }

                old.Dispose();
            }
            else
            {
                MemoryBuffer = memoryBuffer;
            }

            width = newWidth;
            height = newHeight;

            if (screenTexture != -1)
            {
                GL.DeleteTexture(screenTexture);
                screenTexture = -1;
            }
        }

        public void RegionUpdated(CGRect rect)
        {
            // GL calls and view access are made on the main thread, whatever thread reports the
            // change.
            BeginInvokeOnMainThread(() =>
            {
                maj_NSOpenGLView_PaintRect(rect);
            });
        }

        /// <summary>
        /// Uploads the entire buffer, width * height BGRA pixels, as the texture's image. It
        /// returns true once a texture name exists.
        /// </summary>
        public bool InitTexture()
        {
            lock (MemoryBuffer.Lock)
            {
                if (screenTexture == -1)
                {
                    screenTexture = GL.GenTexture();
                }

                GL.ActiveTexture(TextureUnit.Texture0);
                GL.BindTexture(TextureTarget.Texture2D, screenTexture);
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, width, height, 0, OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, MemoryBuffer.Handle);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
                // With nearest magnification, scaling up keeps pixels sharp, while linear
                // minification smooths a screen shrunk to fit.
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
                GL.BindTexture(TextureTarget.Texture2D, 0);
            }

            return screenTexture != -1;
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            if (!CanDraw())
            {
                return;
            }

            if (OpenGLContext == null)
            {
                return;
            }

            base.DrawRect(dirtyRect);

            if (screenTexture == -1)
            {
                return;
            }

            OpenGLContext.MakeCurrentContext();

            nfloat nsScaleFactorX = 1;

            if (Window != null)
            {
                if (Window.Screen != null)
                {
                    nsScaleFactorX = Window.Screen.BackingScaleFactor;
                }
            }

            // Frame is in points, but the viewport needs pixels. An 800 x 600 frame at a backing
            // scale of 2 gives a 1600 x 1200 viewport.
            GL.Viewport(0, 0, (int)(Frame.Width * nsScaleFactorX), (int)(Frame.Height * nsScaleFactorX));

            //Default background color in case of alpha chanel is enable
            GL.ClearColor(1, 1, 1, 1);
            GL.Clear(ClearBufferMask.ColorBufferBit);

            // The top is 0 and the bottom is the height, so y grows downward and buffer row 0
            // lands at the top of the view.
            Matrix4 ortho = Matrix4.CreateOrthographicOffCenter(0, (float)(Frame.Width * nsScaleFactorX), (float)(Frame.Height * nsScaleFactorX), 0, 1f, -1f);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            GL.LoadMatrix(ref ortho);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
            GL.Enable(EnableCap.Texture2D);
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, screenTexture);
            GL.Color4(1.0f, 1.0f, 1.0f, 1.0f);
            GL.Begin(BeginMode.Quads);
            // The texture coordinates span 0 to 1 on each corner, so the whole screen image is
            // stretched to the view whatever its aspect ratio.
            GL.TexCoord2(0, 0); GL.Vertex2(0, 0);
            GL.TexCoord2(0, 1); GL.Vertex2(0, (float)(Frame.Height * nsScaleFactorX));
            GL.TexCoord2(1, 1); GL.Vertex2((float)(Frame.Width * nsScaleFactorX), (float)(Frame.Height * nsScaleFactorX));
            GL.TexCoord2(1, 0); GL.Vertex2((float)(Frame.Width * nsScaleFactorX), 0);
            GL.End();
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (MemoryBuffer != null)
            {
                MemoryBuffer.Dispose();
                MemoryBuffer = null;
            }

            // Texture names handed out by GL start at 1, so both 0 and -1 mean there is nothing to
            // delete.
            if (screenTexture > 0)
            {
                GL.DeleteTexture(screenTexture);
            }
        }

        private void maj_NSOpenGLView_PaintRect(CGRect rect)
        {
            var ccNSOpenGLContext = OpenGLContext;

            if (ccNSOpenGLContext == null || MemoryBuffer == null || MemoryBuffer.Handle == IntPtr.Zero)
            {
                return;
            }

            ccNSOpenGLContext.MakeCurrentContext();

            // The full upload already contains the changed region, so nothing else is needed.
            if (screenTexture == -1)
            {
                var ret = InitTexture();
                return;
            }

            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, screenTexture);

            var buffer = MemoryBuffer;
            lock (buffer.Lock)
            {
                // Rechecks after taking the lock, because Initialize may have replaced the buffer
                // while this call waited.
                if (buffer == MemoryBuffer && buffer.Handle != IntPtr.Zero)
                {
                    // Byte offset of the region's first pixel. For x = 10, y = 2 and width = 1920,
                    // it is (10 + 3840) * 4 = 15400.
                    var offset = buffer.Handle + (IntPtr) (rect.X + rect.Y * width)*4;

                    // Setting the row length to the full buffer width makes GL step a whole screen
                    // row between the region's rows. It is reset to 0 afterwards so other uploads
                    // assume tightly packed rows.
                    GL.PixelStore(PixelStoreParameter.UnpackRowLength, width);
                    GL.TexSubImage2D(TextureTarget.Texture2D, 0, (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height, OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, offset);
                    GL.PixelStore(PixelStoreParameter.UnpackRowLength, 0);
                }
            }
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }
    }
}
