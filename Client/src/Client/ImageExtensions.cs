namespace Client
{
    /// <summary>
    /// The image conversions of Daldevel.RemoteDesktopManager.Extensions, for the GTK files of
    /// namespace Client that don't import that namespace.
    /// </summary>
    public static class ImageExtensions
    {
        public static Gdk.Pixbuf ToPixbuf(this Daldevel.Drawing.Image image)
        {
            return Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(image);
        }

        public static Daldevel.Drawing.Image ToImage(this Gdk.Pixbuf pixbuf)
        {
            return Daldevel.RemoteDesktopManager.Extensions.ToImage(pixbuf);
        }
    }
}
