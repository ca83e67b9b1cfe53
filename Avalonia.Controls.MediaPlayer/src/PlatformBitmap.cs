/*
 * Exposes an already-created platform bitmap implementation as a drawable Avalonia Bitmap.
 */
using Avalonia.Media.Imaging;
using Avalonia.Platform;

class PlatformBitmap : Bitmap
{
    public PlatformBitmap(IBitmapImpl platformImpl)
        : base(platformImpl)
    {
    }
}
