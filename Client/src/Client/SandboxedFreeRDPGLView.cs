/*
 * Shows a remote desktop frame in an OpenGL view and passes keyboard, mouse and focus events to a
 * SandboxedFreeRDPViewHelper built from the proxy. DrawRect reads the helper's pixel buffer and
 * size, uploads them into one texture and draws it as a quad that fills the view. PrepareImage
 * drops that texture when the helper asks for a redraw, so the next DrawRect builds a new one. The
 * texture name in glTex is shared by PrepareImage, DrawRect and Dispose. The notification observer
 * is registered in the constructor and removed in Dispose.
 */
using System;
using CoreGraphics;
using CoreServices;
using Foundation;
using AppKit;
using Daldevel.OpenGL;
using OpenGL;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Client
{
    class SandboxedFreeRDPGLView : NSOpenGLView, ISandboxedFreeRDPView, INSView
    {
        /// <summary>
        /// OpenGL texture name; 0 means no texture exists, which DrawRect checks before creating
        /// one and DeleteTexture restores after freeing it.
        /// </summary>
        private uint glTex;

        private SandboxedFreeRDPViewHelper helper;
        private NSObject observer;

        internal SandboxedFreeRDPGLView(SandboxedFreeRDPProxy proxy)
        {
            helper = new SandboxedFreeRDPViewHelper(this, proxy);
            // The token is kept so Dispose can unregister it; the application losing focus reaches
            // the helper the same way as the view losing first responder status.
            observer = NSNotificationCenter.DefaultCenter.AddObserver((NSString)"NSApplicationDidResignActiveNotification", delegate (NSNotification notification) {
                helper.ApplicationResignActive();
            });
        }

        public event IpcExceptionHandler OnIpcException
        {
            add { helper.OnIpcException += value; }
            remove { helper.OnIpcException -= value; }
        }

        public void PrepareImage(CGRect dirtyRect)
        {
            // Deleting the texture here resets glTex to 0, which makes DrawRect generate and
            // configure a fresh texture on its next call.
            if (helper.DoRedraw)
            {
                DeleteTexture();
            }
        }
           
        public void SmartResize()
        {
            helper.SmartResize();
        }

        public override void PrepareOpenGL()
        {
            OpenGLContext.MakeCurrentContext();
        }

        public override bool ResignFirstResponder()
        {
            helper.ApplicationResignActive();

            return base.ResignFirstResponder();
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            if (CanDraw() && OpenGLContext != null)
            {
                OpenGLContext.MakeCurrentContext();

                // Scale stays 1 when the view has no window or screen; on a 2.0 backing screen a
                // 400x300 point view gets an 800x600 pixel viewport below.
                nfloat scale = 1.0f;

                if (Window != null && Window.Screen != null)
                {
                    scale = Window.Screen.BackingScaleFactor;
                }

                // Filter settings belong to the texture name, so they are applied once when the
                // texture is created rather than on every draw.
                if (glTex == 0)
                {
                    GL.GenTextures(1, out glTex);
                    GL.BindTexture(TextureTarget.Texture2D, glTex);
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Nearest);
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Linear);
                }

                GL.BindTexture(TextureTarget.Texture2D, glTex);

                var desktopWidth = helper.DesktopWidth;
                var desktopHeight = helper.DesktopHeight;
                IntPtr pixelBuffer = helper.PixelBuffer;

                // The whole desktop frame is uploaded on each draw: DesktopWidth by DesktopHeight
                // pixels, read from the helper's buffer as BGRA bytes and stored as RGBA.
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, desktopWidth, desktopHeight, 0, OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, pixelBuffer);
                GL.Viewport(0, 0, (int)(Bounds.Width * scale), (int)(Bounds.Height * scale));
                GL.Clear(ClearBufferMask.ColorBufferBit);
                GL.ClearColor(0.0f, 0.0f, 0.0f, 0.0f);

                GL.Enable(EnableCap.Texture2D);
                GL.LoadIdentity();
                GL.Begin(BeginMode.Quads);
                // The quad spans -1 to 1 in both axes so it fills the viewport; the top vertices
                // use texture row 0, so the buffer's first row appears at the top of the view.
                GL.TexCoord2(0, 1); GL.Vertex3(-1, -1, 0);
                GL.TexCoord2(1, 1); GL.Vertex3(1, -1, 0);
                GL.TexCoord2(1, 0); GL.Vertex3(1, 1, 0);
                GL.TexCoord2(0, 0); GL.Vertex3(-1, 1, 0);
                GL.End();
                GL.Flush();
            }
        }

        [Export("resetCursorRects")]
        public override void ResetCursorRects()
        {
            helper.ResetCursorRects();
        }

        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override bool PerformKeyEquivalent(NSEvent theEvent)
        {
            // Filtered shortcuts go to normal AppKit key-equivalent handling; otherwise, when this
            // view has focus, the key is sent to the helper and true marks it handled, and false
            // lets other responders try it.
            if (ShortcutManager.IsFilteredEvent(theEvent))
            {
                return base.PerformKeyEquivalent(theEvent);
            }

            if (this.IsFirstResponder())
            {
                helper.KeyDown(theEvent);

                return true;
            }

            return false;
        }

        public override void KeyDown(NSEvent theEvent)
        {
            helper.KeyDown(theEvent);
        }

        public override void KeyUp(NSEvent theEvent)
        {
            helper.KeyUp(theEvent);
        }

        public override void FlagsChanged(NSEvent theEvent)
        {
            helper.FlagsChanged(theEvent);
        }

        public override void MouseDown(NSEvent theEvent)
        {
            helper.MouseDown(theEvent);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            helper.MouseDragged(theEvent);
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            helper.MouseMoved(theEvent);
        }

        public override void MouseUp(NSEvent theEvent)
        {
            helper.MouseUp(theEvent);
        }

        public override void OtherMouseDown(NSEvent theEvent)
        {
            helper.OtherMouseDown(theEvent);
        }

        public override void OtherMouseDragged(NSEvent theEvent)
        {
            helper.OtherMouseDragged(theEvent);
        }

        public override void OtherMouseUp(NSEvent theEvent)
        {
            helper.OtherMouseUp(theEvent);
        }

        public override void RightMouseDown(NSEvent theEvent)
        {
            helper.RightMouseDown(theEvent);
        }

        public override void RightMouseDragged(NSEvent theEvent)
        {
            helper.RightMouseDragged(theEvent);
        }

        public override void RightMouseUp(NSEvent theEvent)
        {
            helper.RightMouseUp(theEvent);
        }

        public override void ScrollWheel(NSEvent theEvent)
        {
            helper.ScrollWheel(theEvent);
        }

        public override void ViewDidEndLiveResize()
        {
            SmartResize();
        }
    
        protected override void Dispose(bool disposing)
        {
            // The observer is removed on every dispose path, while the helper and the texture are
            // released only when disposing explicitly.
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);

            if (disposing)
            {
                helper.Dispose();

                DeleteTexture();
            }

            base.Dispose(disposing);
        }

        private void DeleteTexture()
        {
            // The guard lets DeleteTexture run from both PrepareImage and Dispose without freeing
            // the same texture twice.
            if (glTex > 0)
            {
                GL.DeleteTexture(glTex);

                glTex = 0;
            }
        }   
    }
}
