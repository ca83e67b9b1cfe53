using AppKit;
using Foundation;

namespace Daldevel.Drawing
{
    /// <summary>
    /// The macOS front end's view of an image, as the GTK one's is a pixbuf: the AppKit image it was
    /// made from, its encoded bytes decoded, an image it wraps, or the art of its name.
    /// </summary>
    public partial class Image
    {
        Image(NSImage nsImage)
        {
            this.nsImage = nsImage;
            Name = nsImage.Name;
            Width = (int)nsImage.Size.Width;
            Height = (int)nsImage.Size.Height;
        }

        readonly NSImage nsImage;

        public static implicit operator NSImage(Image image)
        {
            if (image == null)
            {
                return null;
            }

            if (image.nsImage != null)
            {
                return image.nsImage;
            }

            if (image.Data != null)
            {
                return new NSImage(NSData.FromArray(image.Data));
            }

            return image.Source is Image source ? source : NSImage.ImageNamed(image.Name);
        }

        public static implicit operator Image(NSImage nsImage)
        {
            return nsImage == null ? null : new Image(nsImage);
        }
    }
}
