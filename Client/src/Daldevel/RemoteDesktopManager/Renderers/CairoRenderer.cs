using System;
using Cairo;
using Client.Utils;
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Renderers
{
    public class CairoRenderer : DrawingArea, IRenderer
    {
        private ImageSurface imageSurface;

        private int width;
        private int height;

        private readonly object queueLock = new object();

        private float zoom = 1;
        public IMemoryBuffer MemoryBuffer { get; private set; }
        public float Zoom
        {
            get => zoom;
            set
            {
                // The size request is the image size times zoom; for example, 1920×1080 at 1.5
                // asks for 2880×1620. Before Initialize, width and height are 0, so the request is
                // 0×0.
                zoom = value;
                SetSizeRequest((int)(width * value), (int)(height * value));
                QueueDraw();
            }
        }

        public Pixbuf GetThumbnail(int w, int h)
        {
            // With no surface yet, this returns a blank w×h RGBA pixbuf. Otherwise the whole frame
            // is scaled to exactly w×h, which can change its aspect ratio.
            return (imageSurface == null) ? new Pixbuf(Colorspace.Rgb, true, 8, w, h) :
                imageSurface.ToPixbuf(0, 0, imageSurface.Width, imageSurface.Height).ScaleSimple(w, h, InterpType.Bilinear);
        }

        public void Initialize(IMemoryBuffer memoryBuffer, int w, int h)
        {
            MemoryBuffer = memoryBuffer;
            width = w;
            height = h;

            // Dispose the previous surface before wrapping the new buffer so that re-initialising
            // does not keep the old one alive.
            imageSurface?.Dispose();
            // The surface wraps MemoryBuffer's memory without copying it, so the buffer must
            // outlive the surface. Argb32 uses 4 bytes per pixel, so the stride is width*4 (1920
            // wide gives 7680 bytes per row).
            imageSurface = new ImageSurface(MemoryBuffer.Handle, Format.Argb32, w, h, width * 4);
        }

        public void RegionUpdated(Gdk.Rectangle rect)
        {
            ThreadManager.Invoke(() =>
            {
                if (Window == null) return;

                // With ratio 0.5 and margins 0 and 130, the region (100,50,200,100) becomes
                // (50,155,100,50) in window coordinates.
                var ratio = GetContainerToImageRatio();

                var scaledWidth = (int)(width * ratio);
                var scaledHeight = (int)(height * ratio);
                var leftMargin = (Window.Width - scaledWidth) / 2;
                var topMargin = (Window.Height - scaledHeight) / 2;

                // Calculate the offset for the invalidated region
                var offsetX = (int)(rect.X * ratio) + leftMargin;
                var offsetY = (int)(rect.Y * ratio) + topMargin;
                var offsetWidth = (int)(rect.Width * ratio);
                var offsetHeight = (int)(rect.Height * ratio);

                var rectNew = new Gdk.Rectangle(offsetX, offsetY, offsetWidth, offsetHeight);

                // Invalidate only the updated region to trigger a redraw
                lock (queueLock)
                {
                    if (Window == null) return;

                    Window.InvalidateRect(rectNew, true);
                }
            });
        }

        public (int x, int y) ScaleInput(int x, int y)
        {
            var ratio = GetContainerToImageRatio();

            // Calculate the offset for the cairo image
            var scaledWidth = (int)(width * ratio);
            var scaledHeight = (int)(height * ratio);
            var leftMargin = (Window.Width - scaledWidth) / 2;
            var topMargin = (Window.Height - scaledHeight) / 2;

            // Scale the click position to the cairo image
            var clickX = (int)((x - leftMargin) / ratio);
            // This inverts the draw mapping: with ratio 0.5 and top margin 130, a click at
            // (100,230) maps to (200,200). Points in the margins give negative or beyond-image
            // coordinates; no clamping is done.
            var clickY = (int)((y - topMargin) / ratio);

            return (clickX, clickY);
        }

        protected override void OnDestroyed()
        {
            imageSurface?.Dispose();
            base.OnDestroyed();
        }

        protected override bool OnDrawn(Context cr)
        {
            cr.Antialias = Antialias.None;
            cr.SetSourceRGB(0, 0, 0);
            // Paint black first so the margins around a centred or shrunken image stay black.
            cr.Paint();

            if (imageSurface == null)
                return true;

            var ratio = GetContainerToImageRatio() * zoom;

            var scaledWidth = (int)(width * ratio);
            var scaledHeight = (int)(height * ratio);
            var leftMargin = (Window.Width - scaledWidth) / 2;
            var topMargin = (Window.Height - scaledHeight) / 2;

            cr.Translate(leftMargin, topMargin);
            cr.Scale(ratio, ratio);

            cr.SetSourceSurface(imageSurface, 0, 0);
            cr.Paint();

            // Cleanup
            cr.GetTarget().Dispose();
            cr.Dispose();

            return true;
        }

        // Returns the current scaling/zoom ratio between the container's and cairo image's dimensions
        private double GetContainerToImageRatio()
        {
            // This only ever shrinks the image. If the window is at least as large as the image,
            // the ratio stays 1 and the image is centred. Otherwise the smaller axis ratio keeps
            // the aspect; for example, a 960×800 window over 1920×1080 gives min(0.5, 0.74) = 0.5.
            if (Window == null || (Window.Width >= width && Window.Height >= height))
                return 1;

            var widthRatio = (double)Window.Width / width;
            var heightRatio = (double)Window.Height / height;

            return Math.Min(widthRatio, heightRatio);
        }
    }
}
