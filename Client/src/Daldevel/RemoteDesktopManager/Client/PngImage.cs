/*
 * Image that either owns the Android bitmap it was given or, when built empty, resolves a bitmap
 * from ImageName through ImageUtils on each access. Copy duplicates the pixels into a new PngImage
 * that owns them.
 */
using System;
using Core.Graphics;
using Daldevel.Graphics;
using Android.Graphics;
using Daldevel.Drawing;
using Client.Utils;

namespace Daldevel.RemoteDesktopManager.Client
{
    public class PngImage : IImage, INativeImage
    {
        private readonly Android.Graphics.Bitmap _image;

        private String _name;

        public PngImage(Android.Graphics.Bitmap nativeImage)
        {
            _image = nativeImage;
        }

        internal PngImage()
        { }

        public String ImageName
        {
            get => _name;
            set
            {
                if (_name != value)
                    _name = value;
            }
        }

        /// <summary>
        /// With no held bitmap, each read resolves a new bitmap from the name.
        /// </summary>
        public Android.Graphics.Bitmap NativeImage => _image ?? ImageUtils.BitmapFromImageName(_name);

        public IImage Copy()
        {
            var image = NativeImage;
            var copy = new PngImage(image?.Copy(image.GetConfig(), image.IsMutable)) { ImageName = ImageName };
            // Only a bitmap resolved by name is temporary here; a held _image stays in use by this
            // instance.
            if (_image == null)
                image?.Dispose();
            return copy;
        }

        public virtual void Dispose()
        {
            _image?.Dispose();
        }
    }
}
