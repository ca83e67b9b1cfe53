// Stand-in for TerraFX.Interop.Vulkan's enums: the members the Vulkan interop names, with the values the
// Vulkan specification gives them.
namespace TerraFX.Interop.Vulkan;

public enum VkResult
{
    VK_SUCCESS = 0,
}

public enum VkStructureType : uint
{
    VK_STRUCTURE_TYPE_SUBMIT_INFO = 4,
    VK_STRUCTURE_TYPE_MEMORY_ALLOCATE_INFO = 5,
    VK_STRUCTURE_TYPE_FENCE_CREATE_INFO = 8,
    VK_STRUCTURE_TYPE_SEMAPHORE_CREATE_INFO = 9,
    VK_STRUCTURE_TYPE_IMAGE_CREATE_INFO = 14,
    VK_STRUCTURE_TYPE_IMAGE_VIEW_CREATE_INFO = 15,
    VK_STRUCTURE_TYPE_COMMAND_POOL_CREATE_INFO = 39,
    VK_STRUCTURE_TYPE_COMMAND_BUFFER_ALLOCATE_INFO = 40,
    VK_STRUCTURE_TYPE_COMMAND_BUFFER_BEGIN_INFO = 42,
    VK_STRUCTURE_TYPE_IMAGE_MEMORY_BARRIER = 45,
    VK_STRUCTURE_TYPE_EXTERNAL_MEMORY_IMAGE_CREATE_INFO = 1000072001,
    VK_STRUCTURE_TYPE_EXPORT_MEMORY_ALLOCATE_INFO = 1000072002,
    VK_STRUCTURE_TYPE_IMPORT_MEMORY_WIN32_HANDLE_INFO_KHR = 1000073000,
    VK_STRUCTURE_TYPE_MEMORY_DEDICATED_ALLOCATE_INFO = 1000127001,
}

[Flags]
public enum VkCommandPoolCreateFlags : uint
{
    VK_COMMAND_POOL_CREATE_RESET_COMMAND_BUFFER_BIT = 0x2,
}

[Flags]
public enum VkCommandBufferUsageFlags : uint
{
    VK_COMMAND_BUFFER_USAGE_ONE_TIME_SUBMIT_BIT = 0x1,
}

public enum VkCommandBufferLevel
{
    VK_COMMAND_BUFFER_LEVEL_PRIMARY = 0,
}

[Flags]
public enum VkFenceCreateFlags : uint
{
}

[Flags]
public enum VkSemaphoreCreateFlags : uint
{
}

[Flags]
public enum VkDependencyFlags : uint
{
}

[Flags]
public enum VkPipelineStageFlags : uint
{
    VK_PIPELINE_STAGE_ALL_GRAPHICS_BIT = 0x8000,
    VK_PIPELINE_STAGE_ALL_COMMANDS_BIT = 0x10000,
}

[Flags]
public enum VkAccessFlags : uint
{
    VK_ACCESS_SHADER_READ_BIT = 0x20,
    VK_ACCESS_COLOR_ATTACHMENT_READ_BIT = 0x80,
    VK_ACCESS_TRANSFER_READ_BIT = 0x800,
    VK_ACCESS_TRANSFER_WRITE_BIT = 0x1000,
}

public enum VkImageLayout
{
    VK_IMAGE_LAYOUT_UNDEFINED = 0,
    VK_IMAGE_LAYOUT_GENERAL = 1,
    VK_IMAGE_LAYOUT_SHADER_READ_ONLY_OPTIMAL = 5,
    VK_IMAGE_LAYOUT_TRANSFER_SRC_OPTIMAL = 6,
    VK_IMAGE_LAYOUT_TRANSFER_DST_OPTIMAL = 7,
}

[Flags]
public enum VkImageAspectFlags : uint
{
    VK_IMAGE_ASPECT_COLOR_BIT = 0x1,
}

public enum VkImageType
{
    VK_IMAGE_TYPE_2D = 1,
}

public enum VkImageViewType
{
    VK_IMAGE_VIEW_TYPE_2D = 1,
}

public enum VkFormat
{
    VK_FORMAT_R8G8B8A8_UNORM = 37,
    VK_FORMAT_B8G8R8A8_UNORM = 44,
}

public enum VkImageTiling
{
    VK_IMAGE_TILING_OPTIMAL = 0,
}

[Flags]
public enum VkImageUsageFlags : uint
{
    VK_IMAGE_USAGE_TRANSFER_SRC_BIT = 0x1,
    VK_IMAGE_USAGE_TRANSFER_DST_BIT = 0x2,
    VK_IMAGE_USAGE_SAMPLED_BIT = 0x4,
    VK_IMAGE_USAGE_COLOR_ATTACHMENT_BIT = 0x10,
}

[Flags]
public enum VkImageCreateFlags : uint
{
}

[Flags]
public enum VkImageViewCreateFlags : uint
{
}

public enum VkSharingMode
{
    VK_SHARING_MODE_EXCLUSIVE = 0,
}

[Flags]
public enum VkSampleCountFlags : uint
{
    VK_SAMPLE_COUNT_1_BIT = 0x1,
}

[Flags]
public enum VkMemoryPropertyFlags : uint
{
    VK_MEMORY_PROPERTY_DEVICE_LOCAL_BIT = 0x1,
}

[Flags]
public enum VkMemoryHeapFlags : uint
{
}

[Flags]
public enum VkExternalMemoryHandleTypeFlags : uint
{
    VK_EXTERNAL_MEMORY_HANDLE_TYPE_OPAQUE_WIN32_BIT = 0x2,
    VK_EXTERNAL_MEMORY_HANDLE_TYPE_D3D11_TEXTURE_BIT = 0x8,
}

public enum VkComponentSwizzle
{
    VK_COMPONENT_SWIZZLE_IDENTITY = 0,
}
