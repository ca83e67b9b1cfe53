using System;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;

/// <summary>
/// The Direct3D 11 device the media engine decodes on and draws frames into; one per process. Its
/// textures are BGRA, the format the engine is asked to put out.
/// </summary>
internal sealed class GraphicsDevice
{
    private static readonly FeatureLevel[] s_featureLevels = [FeatureLevel.Level_11_1, FeatureLevel.Level_11_0, FeatureLevel.Level_10_1, FeatureLevel.Level_10_0];
    private static GraphicsDevice? s_current;

    private GraphicsDevice()
    {
        // Video support lets the media engine decode on this device; BGRA support lets its frames
        // be shared as B8G8R8A8.
        D3D11.D3D11CreateDevice(
            IntPtr.Zero,
            DriverType.Hardware,
            DeviceCreationFlags.BgraSupport | DeviceCreationFlags.VideoSupport,
            s_featureLevels,
            out ID3D11Device device).CheckError();
        Device = device;
    }

    public static GraphicsDevice Current => s_current ??= new GraphicsDevice();

    public ID3D11Device Device { get; }

    /// <summary>
    /// A texture shared through a keyed mutex and a global handle, for the renderer's GPU import. The
    /// fill callback takes the mutex with key 0 before drawing; afterwards it is released with key 1,
    /// the key the reader acquires.
    /// </summary>
    public Surface CreateTexture(uint width, uint height, Action<SurfaceAccess>? fill)
    {
        var surface = Create(width, height, ResourceOptionFlags.SharedKeyedMutex, fill);
        if (fill is not null)
            surface.Mutex?.ReleaseSync(1);
        return surface;
    }

    /// <summary>
    /// A texture shared through an NT handle and no mutex, for import into Vulkan; its writes are
    /// flushed before the Vulkan side copies from it.
    /// </summary>
    public Surface CreateSharedTexture(uint width, uint height, Action<SurfaceAccess>? fill) =>
        Create(width, height, ResourceOptionFlags.Shared | ResourceOptionFlags.SharedNTHandle, fill);

    public void Flush() => Device.ImmediateContext.Flush();

    private Surface Create(uint width, uint height, ResourceOptionFlags options, Action<SurfaceAccess>? fill)
    {
        var description = new Texture2DDescription(
            Format.B8G8R8A8_UNorm, width, height, 1, 1,
            BindFlags.RenderTarget | BindFlags.ShaderResource,
            ResourceUsage.Default, CpuAccessFlags.None, 1, 0, options);
        var surface = new Surface(Device.CreateTexture2D(description), options.HasFlag(ResourceOptionFlags.SharedNTHandle));
        fill?.Invoke(new SurfaceAccess(surface.DxgiSurface, surface.Mutex));
        return surface;
    }
}
