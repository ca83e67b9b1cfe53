using Avalonia.Vulkan;
using TerraFX.Interop.Vulkan;

internal partial class DeviceQueue
{
	/// <summary>
	/// Uses the device's main queue, the one Avalonia's renderer submits to.
	/// </summary>
	public unsafe DeviceQueue(IVulkanDevice device)
	{
		_queue = new VkQueue((void*)device.MainQueueHandle);
	}
}
