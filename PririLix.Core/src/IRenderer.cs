namespace PririLix.Core;

/// <summary>
/// Raw pixel format of blitted surfaces. Rendering backends must convert the
/// native surface format to one of these values.
/// </summary>
public enum PixelFormat
{
    /// <summary>32 bits per pixel, 8 bits per channel, B G R A order,
    /// encoded in little-endian.</summary>
    BGRA32,

    /// <summary>32-bit pixels with 8 bits per channel, <b>R G B A</b> order in little-endian.</summary>
    RGBA32,

    /// <summary>24 bits per pixel, 8 bits per channel, R G B order in little-endian.</summary>
    RGB24,

    /// <summary>24 bits per pixel, 8 bits per channel, B G R order in little-endian.</summary>
    BGR24,

    // Names other processors use for the same formats.
    Bgra32 = BGRA32,
    Rgba32 = RGBA32,
    Rgba8888 = RGBA32,
    Rgb24 = RGB24,
    Bgr24 = BGR24
}

/// <summary>
/// Remote display surface — transport-agnostic. Defined here in the Core
/// library because processors are what produce the pixels and feed the
/// renderer; each presentation technology lives in its own class library.
/// </summary>
public interface IRenderer : IDisposable
{
    /// <summary>
    /// Width and Height must already hold the new size when Resize is called.
    /// </summary>
    int Width { get; }
    int Height { get; }

    /// <summary>Pixel format the rendering backend prefers as
    /// input (matches the native surface format, avoids a layer of conversion on each blit).</summary>
    PixelFormat PreferredPixelFormat { get; }

    /// <summary>Marks the beginning of a frame (batch of blits). The moment
    /// a frame is complete a processor calls <see cref="EndFrame"/>.</summary>
    void BeginFrame();

    /// <summary>Blits all of <paramref name="pixels"/> — a
    /// <paramref name="width"/> × <paramref name="height"/> surface in
    /// <paramref name="format"/> — over the surface, top-left aligned (the renderer
    /// scales/centers it into the display as it sees fit).
    /// <para>
    /// A pixel source that produces whole surfaces calls it per frame; a source that
    /// produces only changed regions calls <see cref="RenderRegion"/> per changed region.
    /// Implementations may retain <paramref name="pixels"/> after this
    /// returns, so the caller must keep the memory valid until <see cref="EndFrame"/>
    /// — or hand the renderer a buffer that is not reused before then.
    /// </para></summary>
    /// <remarks>
    /// Implementations must be able to handle calls happening on the network
    /// thread while the UI consumes in its own thread.
    /// </remarks>
    void RenderPixels(ReadOnlySpan<byte> pixels, int width, int height, PixelFormat format);

    /// <summary>Blits a <paramref name="width"/> × <paramref name="height"/> byte
    /// rectangle in <paramref name="format"/> at the absolute display position (<paramref name="x"/>,
    /// <paramref name="y"/>) — a partial update that leaves the rest of the
    /// display intact.</summary>
    /// <remarks>
    /// Same calling contract as <see cref="RenderPixels"/>: implementations may
    /// retain <paramref name="pixels"/> only until <see cref="EndFrame"/>, and
    /// processors call it only between <see cref="BeginFrame"/> and
    /// <see cref="EndFrame"/>.
    /// </remarks>
    void RenderRegion(ReadOnlySpan<byte> pixels, int x, int y, int width, int height, PixelFormat format);

    /// <summary>Marks the end of the frame — the moment the content has already been fully
    /// blitted and is ready to appear on screen.</summary>
    void EndFrame();

    /// <summary>Called when the remote display is resized; <see cref="Width"/>
    /// and <see cref="Height"/> must already reflect the new size when it fires.</summary>
    void Resize(int width, int height);
}
