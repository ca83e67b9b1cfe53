// Stand-in for TerraFX.Interop.Vulkan's structs: the create-info, barrier and copy structs the Vulkan interop
// fills in, with the fields it sets or reads, in the layout the Vulkan specification gives them.
using System.Runtime.CompilerServices;

namespace TerraFX.Interop.Vulkan;

public struct VkAllocationCallbacks
{
}

public unsafe struct VkCommandPoolCreateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkCommandPoolCreateFlags flags;
    public uint queueFamilyIndex;
}

public unsafe struct VkCommandBufferAllocateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkCommandPool commandPool;
    public VkCommandBufferLevel level;
    public uint commandBufferCount;
}

public unsafe struct VkCommandBufferBeginInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkCommandBufferUsageFlags flags;
    public void* pInheritanceInfo;
}

public unsafe struct VkSubmitInfo
{
    public VkStructureType sType;
    public void* pNext;
    public uint waitSemaphoreCount;
    public VkSemaphore* pWaitSemaphores;
    public VkPipelineStageFlags* pWaitDstStageMask;
    public uint commandBufferCount;
    public VkCommandBuffer* pCommandBuffers;
    public uint signalSemaphoreCount;
    public VkSemaphore* pSignalSemaphores;
}

public unsafe struct VkFenceCreateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkFenceCreateFlags flags;
}

public unsafe struct VkSemaphoreCreateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkSemaphoreCreateFlags flags;
}

public struct VkExtent3D
{
    public uint width;
    public uint height;
    public uint depth;
}

public struct VkOffset3D
{
    public int x;
    public int y;
    public int z;
}

public struct VkImageSubresourceRange
{
    public VkImageAspectFlags aspectMask;
    public uint baseMipLevel;
    public uint levelCount;
    public uint baseArrayLayer;
    public uint layerCount;
}

public struct VkImageSubresourceLayers
{
    public VkImageAspectFlags aspectMask;
    public uint mipLevel;
    public uint baseArrayLayer;
    public uint layerCount;
}

public struct VkImageCopy
{
    public VkImageSubresourceLayers srcSubresource;
    public VkOffset3D srcOffset;
    public VkImageSubresourceLayers dstSubresource;
    public VkOffset3D dstOffset;
    public VkExtent3D extent;
}

public unsafe struct VkImageMemoryBarrier
{
    public VkStructureType sType;
    public void* pNext;
    public VkAccessFlags srcAccessMask;
    public VkAccessFlags dstAccessMask;
    public VkImageLayout oldLayout;
    public VkImageLayout newLayout;
    public uint srcQueueFamilyIndex;
    public uint dstQueueFamilyIndex;
    public VkImage image;
    public VkImageSubresourceRange subresourceRange;
}

public unsafe struct VkImageCreateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkImageCreateFlags flags;
    public VkImageType imageType;
    public VkFormat format;
    public VkExtent3D extent;
    public uint mipLevels;
    public uint arrayLayers;
    public VkSampleCountFlags samples;
    public VkImageTiling tiling;
    public VkImageUsageFlags usage;
    public VkSharingMode sharingMode;
    public uint queueFamilyIndexCount;
    public uint* pQueueFamilyIndices;
    public VkImageLayout initialLayout;
}

public struct VkComponentMapping
{
    public VkComponentSwizzle r;
    public VkComponentSwizzle g;
    public VkComponentSwizzle b;
    public VkComponentSwizzle a;
}

public unsafe struct VkImageViewCreateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkImageViewCreateFlags flags;
    public VkImage image;
    public VkImageViewType viewType;
    public VkFormat format;
    public VkComponentMapping components;
    public VkImageSubresourceRange subresourceRange;
}

public struct VkMemoryRequirements
{
    public ulong size;
    public ulong alignment;
    public uint memoryTypeBits;
}

public unsafe struct VkMemoryAllocateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public ulong allocationSize;
    public uint memoryTypeIndex;
}

public unsafe struct VkMemoryDedicatedAllocateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkImage image;
    public ulong buffer;
}

public unsafe struct VkExportMemoryAllocateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkExternalMemoryHandleTypeFlags handleTypes;
}

public unsafe struct VkExternalMemoryImageCreateInfo
{
    public VkStructureType sType;
    public void* pNext;
    public VkExternalMemoryHandleTypeFlags handleTypes;
}

public unsafe struct VkImportMemoryWin32HandleInfoKHR
{
    public VkStructureType sType;
    public void* pNext;
    public VkExternalMemoryHandleTypeFlags handleType;
    public void* handle;
    public char* name;
}

public struct VkMemoryType
{
    public VkMemoryPropertyFlags propertyFlags;
    public uint heapIndex;
}

public struct VkMemoryHeap
{
    public ulong size;
    public VkMemoryHeapFlags flags;
}

public struct VkPhysicalDeviceMemoryProperties
{
    public uint memoryTypeCount;
    public _memoryTypes_e__FixedBuffer memoryTypes;
    public uint memoryHeapCount;
    public _memoryHeaps_e__FixedBuffer memoryHeaps;

    /// <summary>VK_MAX_MEMORY_TYPES entries.</summary>
    [InlineArray(32)]
    public struct _memoryTypes_e__FixedBuffer
    {
        public VkMemoryType e0;
    }

    /// <summary>VK_MAX_MEMORY_HEAPS entries.</summary>
    [InlineArray(16)]
    public struct _memoryHeaps_e__FixedBuffer
    {
        public VkMemoryHeap e0;
    }
}
