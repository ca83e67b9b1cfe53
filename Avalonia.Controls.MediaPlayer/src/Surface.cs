using System;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Platform;
using Vortice.Direct3D11;
using Vortice.DXGI;

/// <summary>
/// One shared Direct3D 11 texture: its DXGI surface (what the media engine draws into), its keyed
/// mutex when it has one, and the handle other devices open it by.
/// </summary>
internal sealed partial class Surface : IDisposable
{
    private readonly bool _ownsHandle;

    public Surface(ID3D11Texture2D texture, bool ntHandle)
    {
        Texture = texture;
        DxgiSurface = texture.QueryInterface<IDXGISurface>();
        Mutex = texture.QueryInterfaceOrNull<IDXGIKeyedMutex>();
        Texture2DDescription description = texture.Description;
        Size = new PixelSize((int)description.Width, (int)description.Height);
        using var resource = texture.QueryInterface<IDXGIResource1>();
        // An NT handle is created for this surface and closed with it; a global handle belongs to
        // the texture.
        _ownsHandle = ntHandle;
        SharedHandle = ntHandle
            ? resource.CreateSharedHandle(null, Vortice.DXGI.SharedResourceFlags.Read | Vortice.DXGI.SharedResourceFlags.Write, null)
            : resource.SharedHandle;
    }

    public ID3D11Texture2D Texture { get; }
    public IDXGISurface DxgiSurface { get; }
    public IDXGIKeyedMutex? Mutex { get; }
    public PixelSize Size { get; }
    public nint SharedHandle { get; }

    /// <summary>
    /// Opens the texture in the renderer's context by its global handle and takes a snapshot of it;
    /// the snapshot acquires the mutex with key 1, the writer's release key, and hands it back with 0.
    /// </summary>
    public void Import(IExternalObjectsRenderInterfaceContextFeature externalObjects, out IBitmapImpl bitmap)
    {
        using IPlatformRenderInterfaceImportedImage image = externalObjects.ImportImage(
            new PlatformHandle(SharedHandle, KnownPlatformGraphicsExternalImageHandleTypes.D3D11TextureGlobalSharedHandle),
            new PlatformGraphicsExternalImageProperties
            {
                Width = Size.Width,
                Height = Size.Height,
                Format = PlatformGraphicsExternalImageFormat.B8G8R8A8UNorm
            });
        bitmap = image.SnapshotWithKeyedMutex(1, 0);
    }

    public void Dispose()
    {
        if (_ownsHandle)
            CloseHandle(SharedHandle);
        Mutex?.Dispose();
        DxgiSurface.Dispose();
        Texture.Dispose();
    }

    [LibraryImport("kernel32.dll")]
    private static partial int CloseHandle(nint handle);
}

/// <summary>What a texture's fill callback draws through: the surface and its keyed mutex.</summary>
internal readonly record struct SurfaceAccess(IDXGISurface Surface, IDXGIKeyedMutex? Mutex);
