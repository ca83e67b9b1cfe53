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
    public class Image : IDisposable, IImage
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
        /// A copy of the same kind: of the platform image, of the bytes, or of the name and size.
        /// </summary>
        IImage IImage.Copy() => Source != null ? new Image(Source.Copy()) : Data != null ? new Image((byte[])Data.Clone()) : new Image(Name, Width) { Height = Height };

        public void Dispose()
        {
            Source?.Dispose();
        }
    }
}
