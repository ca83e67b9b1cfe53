namespace Daldevel.Drawing
{
    /// <summary>
    /// Exposes the GTK pixbuf behind an image to GTK-specific code.
    /// </summary>
    public interface INativeImage
    {
        Gdk.Pixbuf NativeImage { get; }
    }

    public partial class Image : INativeImage
    {
        Gdk.Pixbuf INativeImage.NativeImage => this;
    }
}
