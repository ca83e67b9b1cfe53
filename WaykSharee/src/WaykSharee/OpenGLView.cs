/*
 * Shows a frame held in an IMemoryBuffer as one textured quad. Initialize hands over the buffer
 * and its pixel size. The first RegionUpdated, or a direct InitTexture, uploads the whole buffer
 * as a BGRA texture, and later RegionUpdated calls upload only the changed rectangle. DrawRect
 * renders the texture scaled by the screen's backing factor. The buffer's Lock object is held
 * while swapping buffers and while uploading the full texture.
 */
using System;

using AppKit;

using CoreGraphics;

using OpenGL;

using OpenTK;

using WaykView;

namespace WaykSharee
{
    public class OpenGLView : NSOpenGLView
    {
        public IMemoryBuffer MemoryBuffer { get; private set; }

        /// <summary>
        /// Frame size in pixels; width is also the row length of the buffer, which holds four bytes
        /// per pixel.
        /// </summary>
        int height, width;
        /// <summary>
        /// -1 means no texture exists yet: DrawRect then draws nothing, and UpdateSubTexture does a
        /// full upload instead.
        /// </summary>
        int textureId = -1;

        public void Initialize (IMemoryBuffer memoryBuffer, int newWidth, int newHeight)
        {
            // The new buffer is swapped in while holding the old buffer's lock, so any code
            // holding that lock finishes first. The old buffer is disposed only after the lock is
            // released.
            if (MemoryBuffer != null) {
                IMemoryBuffer copyBuffer = MemoryBuffer;

                lock (copyBuffer.Lock) {
                    MemoryBuffer = memoryBuffer;
                }

                copyBuffer.Dispose ();
            } else {
                MemoryBuffer = memoryBuffer;
            }

            width = newWidth;
            height = newHeight;
        }

        public void RegionUpdated (CGRect rect)
        {
            UpdateSubTexture (rect);
        }

        public bool InitTexture ()
        {
            // Holding the buffer lock keeps the buffer from being replaced while TexImage2D reads
            // width * height * 4 bytes from it.
            lock (MemoryBuffer.Lock) {
                if (textureId == -1) {
                    textureId = GL.GenTexture ();
                }

                GL.ActiveTexture (TextureUnit.Texture0);
                GL.BindTexture (TextureTarget.Texture2D, textureId);
                GL.TexImage2D (
                    TextureTarget.Texture2D,
                    0,
                    PixelInternalFormat.Rgba,
                    width,
                    height,
                    0,
                    PixelFormat.Bgra,
                    PixelType.UnsignedByte,
                    MemoryBuffer.Handle
                );

                // Linear filtering when shrinking and nearest when enlarging; clamping keeps the
                // quad edges from sampling the opposite side.
                GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Linear);
                GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Nearest);
                GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)All.ClampToEdge);
                GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)All.ClampToEdge);

                GL.BindTexture (TextureTarget.Texture2D, 0);
            }

            return textureId != -1;
        }

        void UpdateSubTexture (CGRect rect)
        {
            // The context must be made current here because this runs from
            // ShareeViewController.Update, outside DrawRect.
            OpenGLContext.MakeCurrentContext ();

            // With no texture yet, the whole buffer is uploaded and rect is ignored.
            if (textureId == -1) {
                InitTexture ();
                return;
            }

            GL.ActiveTexture (TextureUnit.Texture0);
            GL.BindTexture (TextureTarget.Texture2D, textureId);

            // Byte offset of the rectangle's top-left pixel is (x + y * width) * 4; for a width of
            // 1920 and a rect at (10, 2) that is (10 + 3840) * 4 = 15400.
            IntPtr source = MemoryBuffer.Handle + ((int)rect.X + ((int)rect.Y * width)) * 4;

            // The row length is set to the full buffer width so that GL skips to the next buffer
            // row after each rectangle row. It is reset to 0 afterwards so later uploads assume
            // tightly packed rows.
            GL.PixelStore (PixelStoreParameter.UnpackRowLength, width);
            GL.TexSubImage2D (
                TextureTarget.Texture2D,
                0,
                (int)rect.X,
                (int)rect.Y,
                (int)rect.Width,
                (int)rect.Height,
                PixelFormat.Bgra,
                PixelType.UnsignedByte,
                source
            );
            GL.PixelStore (PixelStoreParameter.UnpackRowLength, 0);

            GL.BindTexture (TextureTarget.Texture2D, 0);
        }

        public override void DrawRect (CGRect dirtyRect)
        {
            if (CanDraw () == false || OpenGLContext == null) {
                return;
            }
            base.DrawRect (dirtyRect);

            if (textureId == -1) {
                return; // Uninitialized texture
            }

            OpenGLContext.MakeCurrentContext ();

            // Falls back to 1 when the view has no window or screen.
            nfloat scale = 1.0f; // Needed for Retina displays

            if (Window != null && Window.Screen != null) {
                scale = Window.Screen.BackingScaleFactor;
            }

            // The viewport is in device pixels: an 800 by 600 point view at scale 2 gives 1600 by
            // 1200.
            GL.Viewport (0, 0, (int)(Bounds.Width * scale), (int)(Bounds.Height * scale));

            GL.ClearColor (1.0f, 1.0f, 1.0f, 1.0f);
            GL.Clear (ClearBufferMask.ColorBufferBit);

            // Top is 0 and bottom is height * scale, so y grows downward and the first buffer row
            // appears at the top.
            Matrix4 ortho = Matrix4.CreateOrthographicOffCenter (0.0f, (float)(width * scale), (float)(height * scale), 0.0f, 1.0f, -1.0f);
            GL.MatrixMode (MatrixMode.Projection);
            GL.LoadIdentity ();
            GL.LoadMatrix (ref ortho);

            GL.MatrixMode (MatrixMode.Modelview);
            GL.LoadIdentity ();

            GL.Enable (EnableCap.Texture2D);
            GL.ActiveTexture (TextureUnit.Texture0);
            GL.BindTexture (TextureTarget.Texture2D, textureId);
            GL.Color4 (1.0f, 1.0f, 1.0f, 1.0f);

            GL.Begin (BeginMode.Quads);

            // Texture coordinate (0,0), the first buffer pixel, is mapped to the top-left vertex.
            GL.TexCoord2 (0.0f, 0.0f);
            GL.Vertex2 (0.0f, 0.0f);

            GL.TexCoord2 (0.0f, 1.0f);
            GL.Vertex2 (0.0f, (float)(height * scale));

            GL.TexCoord2 (1.0f, 1.0f);
            GL.Vertex2 ((float)(width * scale), (float)(height * scale));

            GL.TexCoord2 (1.0f, 0.0f);
            GL.Vertex2 ((float)(width * scale), 0.0f);

            GL.End ();

            GL.BindTexture (TextureTarget.Texture2D, 0);
            GL.Flush ();
        }

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);

            if (disposing) {
                if (MemoryBuffer != null) {
                    MemoryBuffer.Dispose ();
                }

                // textureId stays -1 when no texture was ever generated, so the > 0 test skips
                // deletion.
                if (textureId > 0) {
                    GL.DeleteTexture (textureId);
                }
            }
        }
    }
}
