// Stand-in for TerraFX.Interop.Vulkan's handle types: dispatchable handles (instance, physical device, device,
// queue, command buffer) wrap a pointer, the others a 64-bit value. No Vulkan device exists here.
namespace TerraFX.Interop.Vulkan;

public readonly unsafe record struct VkInstance(nint Value)
{
    public VkInstance(void* value) : this((nint)value) { }
}

public readonly unsafe record struct VkPhysicalDevice(nint Value)
{
    public VkPhysicalDevice(void* value) : this((nint)value) { }
}

public readonly unsafe record struct VkDevice(nint Value)
{
    public VkDevice(void* value) : this((nint)value) { }
}

public readonly unsafe record struct VkQueue(nint Value)
{
    public VkQueue(void* value) : this((nint)value) { }
}

public readonly unsafe record struct VkCommandBuffer(nint Value)
{
    public VkCommandBuffer(void* value) : this((nint)value) { }
}

public readonly record struct VkCommandPool(ulong Value);
public readonly record struct VkFence(ulong Value);
public readonly record struct VkSemaphore(ulong Value);
public readonly record struct VkImage(ulong Value);
public readonly record struct VkImageView(ulong Value);
public readonly record struct VkDeviceMemory(ulong Value);
