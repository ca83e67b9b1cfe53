/*
 * Shows a remote session's framebuffer, held in a native memory buffer, inside a GTK drawing area
 * by wrapping that memory in a Cairo ARGB32 image surface. Initialize must run first; until then
 * drawing paints only black and thumbnails are blank. RegionUpdated maps a changed framebuffer
 * rectangle into widget coordinates and invalidates it through ThreadManager.Invoke, which leads
 * OnDrawn to repaint the image centred and scaled. ScaleInput performs the inverse mapping for
 * pointer coordinates.
 */
using System;
using Client.Utils;
using Daldevel.NativeSessions;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Cairo;
using Rectangle = Gdk.Rectangle;

namespace Daldevel.RemoteDesktopManager.Renderers
{
    public class CairoRenderer : DrawingArea, IRenderer
    {
        private readonly object queueLock = new object();
        private Cairo.ImageSurface imageSurface;
        private float zoom = 1;
        private int width;
        private int height;

        public IMemoryBuffer MemoryBuffer { get; private set; }

        public float Zoom
        {
            get => zoom;
            set
            {
                zoom = value;
                // Requested size follows the image size times zoom, e.g. 1920x1080 at zoom 1.5
                // requests 2880x1620.
                SetSizeRequest((int)(width * value), (int)(height * value));
                QueueDraw();
            }
        }

        public Pixbuf GetThumbnail(int w, int h)
        {
            if (imageSurface is null)
            {
                // Without a surface there is nothing to scale, so a pixbuf of the requested size
                // with alpha is returned.
                return new Pixbuf(Colorspace.Rgb, true, 8, w, h);
            }
            var pixbuf = imageSurface.ToPixbuf(0, 0, imageSurface.Width, imageSurface.Height);
            return pixbuf.ScaleSimple(w, h, InterpType.Bilinear);
        }

        public void Initialize(IMemoryBuffer memoryBuffer, int w, int h)
        {
            MemoryBuffer = memoryBuffer;
            width = w;
            height = h;
            imageSurface?.Dispose();
            // Stride is width * 4 because ARGB32 stores four bytes per pixel, so the buffer must
            // hold at least w * h * 4 bytes.
            imageSurface = new ImageSurface(MemoryBuffer.Handle, Format.ARGB32, w, h, width * 4);
        }

        public void RegionUpdated(Rectangle rect)
        {
            ThreadManager.Invoke(() =>
            {
                if (Window is null)
                {
                    return;
                }
                var ratio = GetContainerToImageRatio();
                var viewportWidth = (int)(width * ratio);
                var viewportHeight = (int)(height * ratio);
                // Centres the scaled image: with a 800x600 window and a 1600x900 image the ratio
                // is 0.5, the viewport 800x450 and offsetY (600 - 450) / 2 = 75.
                var offsetX = (Window.Width - viewportWidth) / 2;
                var offsetY = (Window.Height - viewportHeight) / 2;

                var x = (int)(rect.X * ratio) + offsetX;
                var y = (int)(rect.Y * ratio) + offsetY;
                var w = (int)(rect.Width * ratio);
                var h = (int)(rect.Height * ratio);

                Rectangle invalidationRegion = new Rectangle(x, y, w, h);

                // Window is read again under the lock so a release that clears it between the
                // earlier check and the invalidation is seen.
                lock (queueLock)
                {
                    // Prevents race condition during release where Window is set to null
                    var window = Window;
                    if (window is null)
                    {
                        return;
                    }

                    window.InvalidateRect(invalidationRegion, true);
                }
            });
        }

        /// <summary>
        /// Adjusts (x, y) coordinates to match the scale and position of the image in the renderer
        /// </summary>
        /// <param name="x">the x coordinate</param>
        /// <param name="y">the y coordinate</param>
        /// <returns>the adjusted x coordinate and y coordinate as a pair</returns>
        public (int X, int Y) ScaleInput(int x, int y)
        {
            var ratio = GetContainerToImageRatio();
            var viewportWidth = (int)(width * ratio);
            var viewportHeight = (int)(height * ratio);
            var offsetX = (Window.Width - viewportWidth) / 2;
            var offsetY = (Window.Height - viewportHeight) / 2;
            
            // Undoes the centring and scaling: with the numbers above, y = 300 becomes (300 - 75)
            // / 0.5 = 450 in image pixels.
            var newX = (int)(x - offsetX) / ratio;
            var newY = (int)(y - offsetY) / ratio;

            return ((int)newX, (int)newY);
        }

        protected override void OnDestroyed()
        {
            imageSurface?.Dispose();
            base.OnDestroyed();
        }

        protected override bool OnDrawn(Context cr)
        {
            cr.Antialias = Antialias.None;

            // Black fills any area the image does not cover, such as bars around a centred image.
            cr.SetSourceRGB(0, 0, 0);
            cr.Paint();
            
            if (imageSurface is null)
            {
                return true;
            }
            
            // Zoom multiplies the fit ratio, so zoom 2 on a ratio of 0.5 draws at full image size.
            var ratio = GetContainerToImageRatio() * zoom;
            var viewportWidth = (int)(width * ratio);
            var viewportHeight = (int)(height * ratio);
            var offsetX = (Window.Width - viewportWidth) / 2;
            var offsetY = (Window.Height - viewportHeight) / 2;
            
            cr.Translate(offsetX, offsetY);
            cr.Scale(ratio, ratio);
            
            cr.SetSourceSurface(imageSurface, 0, 0);
            cr.Paint();

            var target = cr.GetTarget();
            target.Dispose();
            
            cr.Dispose();
            return true;
        }

        private double GetContainerToImageRatio()
        {
            // The image is only shrunk to fit, never enlarged: a window at least as large as the
            // image, or no window yet, gives ratio 1.
            if (Window is null || (Window.Width >= width && Window.Height >= height))
            {
                return 1;
            }

            var ratioX = (double)Window.Width / width;
            var ratioY = (double)Window.Height / height;
            // Taking the smaller axis ratio keeps the aspect ratio and fits the whole image, e.g.
            // min(0.5, 0.667) = 0.5.
            return Math.Min(ratioX, ratioY);
        }
    }
}
