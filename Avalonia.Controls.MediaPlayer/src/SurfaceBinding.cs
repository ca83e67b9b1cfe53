using System;
using TerraFX.Interop.Vulkan;

/// <summary>
/// Binds a shared Direct3D 11 surface into Avalonia's Vulkan device: CreateDevices imports the
/// surface's memory by its NT handle as a Vulkan image, Target, which frames are copied out of.
/// </summary>
internal sealed class SurfaceBinding(Surface surface) : IDisposable
{
    public Surface Source { get; } = surface;

    public ImportedImage? Target { get; private set; }

    public unsafe void CreateDevices()
    {
        Target?.Dispose();
        var handleType = VkExternalMemoryHandleTypeFlags.VK_EXTERNAL_MEMORY_HANDLE_TYPE_D3D11_TEXTURE_BIT;
        Target = ImportedImage.Create(
            Source.Size.Width,
            Source.Size.Height,
            new VkImportMemoryWin32HandleInfoKHR
            {
                sType = VkStructureType.VK_STRUCTURE_TYPE_IMPORT_MEMORY_WIN32_HANDLE_INFO_KHR,
                handleType = handleType,
                handle = (void*)Source.SharedHandle
            },
            new VkExternalMemoryImageCreateInfo
            {
                sType = VkStructureType.VK_STRUCTURE_TYPE_EXTERNAL_MEMORY_IMAGE_CREATE_INFO,
                handleTypes = handleType
            },
            rgba: false,
            exportable: false,
            mipLevels: 1);
    }

    public void Dispose()
    {
        Target?.Dispose();
        Target = null;
    }
}
