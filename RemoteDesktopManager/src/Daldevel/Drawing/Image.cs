using System;
using System.IO;
using Core.Graphics;

namespace Daldevel.Drawing
{
    /// <summary>
    /// An image as the core passes it on, for the front end to draw: the front end's own platform
    /// image, the encoded bytes read from a stream, or only the name and size of a piece of art
    /// (the front end maps the name to its art; art it lacks is drawn blank).
    /// </summary>
    public partial class Image : IDisposable, IImage
    {
        public Image(IImage source)
        {
            Source = source;
            Name = source?.ImageName;
        }

        public Image(byte[] data)
        {
            Data = data;
        }

        public Image(string name, int size)
        {
            Name = name;
            Width = size;
            Height = size;
        }

        Image(Gdk.Pixbuf pixbuf)
        {
            this.pixbuf = pixbuf;
            Width = pixbuf.Width;
            Height = pixbuf.Height;
        }

        readonly Gdk.Pixbuf pixbuf;

        public IImage Source { get; }

        public byte[] Data { get; }

        public string Name { get; private set; }

        public int Width { get; }

        public int Height { get; private set; }

        public static Image FromIImage(IImage image)
        {
            return image == null ? null : new Image(image);
        }

        public static Image FromStream(Stream stream)
        {
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return new Image(memory.ToArray());
        }

        string IImage.ImageName
        {
            get => Name;
            set => Name = value;
        }

        /// <summary>
        /// A copy of the same kind: of the AppKit image, of the platform image, of the bytes, or of the name and size.
        /// </summary>
        IImage IImage.Copy() => nsImage != null ? new Image(nsImage) : Source != null ? new Image(Source.Copy()) : Data != null ? new Image((byte[])Data.Clone()) : new Image(Name, Width) { Height = Height };

        /// <summary>
        /// The GTK front end's view of the image: the pixbuf it was made from, its encoded bytes
        /// decoded, or, for art known only by name, a blank (transparent) placeholder of its size.
        /// </summary>
        public static implicit operator Gdk.Pixbuf(Image image)
        {
            if (image == null)
            {
                return null;
            }

            if (image.pixbuf != null)
            {
                return image.pixbuf;
            }

            if (image.Data != null)
            {
                return new Gdk.Pixbuf(image.Data);
            }

            var blank = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, Math.Max(image.Width, 1), Math.Max(image.Height, 1));
            blank.Fill(0);
            return blank;
        }

        public static implicit operator Image(Gdk.Pixbuf pixbuf)
        {
            return pixbuf == null ? null : new Image(pixbuf);
        }

        public void Dispose()
        {
            Source?.Dispose();
        }
    }
}
