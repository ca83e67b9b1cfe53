/*
 * Wraps an Android bitmap decoded from a stream or scaled from another wrapper, and exposes its
 * size and native image. The wrapper owns that bitmap and releases it on Dispose.
 */
using System;
using System.IO;
using Android.Graphics;
using Core.Graphics;
using Daldevel.Graphics;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Client
{
    public class Bitmap : IBitmapWrapper, INativeImage
    {
        private readonly Android.Graphics.Bitmap _image;

        public Bitmap(String path)
        {
        }

        public Bitmap(Stream stream)
        {
            var buffer = new Byte[stream.Length];
            var read = 0;
            Int32 count;
            // Stream.Read may return fewer bytes than asked for, so the loop keeps reading until
            // the buffer is full or Read returns 0.
            while (read < buffer.Length && (count = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += count;
            }
            // DecodeByteArray returns null for undecodable data, which leaves Width and Height at
            // 0.
            _image = Android.Graphics.BitmapFactory.DecodeByteArray(buffer, 0, buffer.Length);
        }

        public Bitmap(IBitmapWrapper original, Int32 width, Int32 height)
        {
            var source = original.ToAndroidImage();
            var scaled = Android.Graphics.Bitmap.CreateScaledBitmap(source, width, height, true);
            // CreateScaledBitmap can return the source itself when no scaling is needed; copying
            // it then keeps Dispose from freeing the caller's bitmap.
            _image = scaled == source ? source.Copy(source.GetConfig(), source.IsMutable) : scaled;
        }

        public Int32 Height => _image?.Height ?? 0;

        public String ImageName { get => string.Empty; set { } }

        public Android.Graphics.Bitmap NativeImage => _image;

        public Int32 Width => _image?.Width ?? 0;

        public IImage Copy()
        {
            return new Image(NativeImage?.Copy(_image.GetConfig(), NativeImage.IsMutable)) { ImageName = ImageName };
        }

        public virtual void Dispose()
        {
            _image?.Dispose();
        }
    }
}
