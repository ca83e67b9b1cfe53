/*
 * Holds one texture of a fixed size on a graphics device and refills it from the media player.
 * Update disposes the previous texture and creates a new one. Inside the creation callback, it
 * takes the texture's mutex with key 0 and then transfers the current video frame into the
 * texture's surface, scaled to mediaSize. Dispose releases only the texture and leaves the device
 * alone.
 */
using System;
using Avalonia;
using Vortice.Direct3D11;
using Vortice.DXGI;

class SharedTextureFrame : IDisposable
{
    private GraphicsDevice _source;
    private Surface _texture;
    private readonly PixelSize _size;

    public SharedTextureFrame(GraphicsDevice source, PixelSize size)
    {
        _source = source;
        _size = size;
    }

    public Surface Texture
    {
        get => _texture;
        private set => _texture = value;
    }

    public PixelSize Size
    {
        get => _size;
    }

    public void Dispose()
    {
        Texture?.Dispose();
        Texture = null;
    }

    internal void Update(MediaFoundationPlayer2 mediaPlayer, PixelSize mediaSize)
    {
        Dispose();
        Texture = _source.CreateTexture(
            (uint)Size.Width,
            (uint)Size.Height,
            texture =>
            {
                IDXGISurface mediaSurface = texture.Surface;

                if (mediaSurface is not null)
                {

                    // acquire sync and transfer a frame

                    texture.Mutex?.AcquireSync(0, int.MaxValue);

                    mediaPlayer.TransferFrame(mediaSurface, mediaSize);
                }
            });
    }
}
