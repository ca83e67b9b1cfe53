/*
 * Adapts an Android bitmap to the core image interface, either holding a supplied bitmap or
 * keeping only a name to load one from. Copy always returns an image that holds its own bitmap
 * copy, and Dispose frees only a held bitmap.
 */
using Android.Graphics;

using Core.Graphics;

using Client.Utils;

namespace Daldevel.RemoteDesktopManager.Client
{
    public class Image : IImage, INativeImage
    {
        private readonly Bitmap m_nativeImage;
        private string m_imageName;

		public Image(Bitmap nativeImage)
        {
            m_nativeImage = nativeImage;
        }

		internal Image() { }

        public string ImageName
        {
            get { return m_imageName; }

            set
            {
                if (m_imageName != value)
                {
                    m_imageName = value;
                }
            }
        }

        public Bitmap NativeImage
        {
			// When no bitmap was supplied, each read loads a fresh bitmap by name, which the
			// reader owns and must dispose.
			get { return m_nativeImage ?? ImageUtils.BitmapFromImageName(m_imageName); }
        }

		public IImage Copy()
		{
			var img = NativeImage;

			// The bitmap is copied with its own config and mutability; if none resolves, the copy
			// holds no bitmap and keeps only the name.
			var copy = new Image(img?.Copy(img.GetConfig(), img.IsMutable))
			{
				ImageName = ImageName
			};
			// A bitmap loaded by name is a temporary owned here, so it is freed once copied.
			if (m_nativeImage == null)
			{
				img?.Dispose();
			}
			return copy;
		}

		public virtual void Dispose()
        {
            if (m_nativeImage != null)
            {
                m_nativeImage.Dispose();
            }
        }
	}
}
