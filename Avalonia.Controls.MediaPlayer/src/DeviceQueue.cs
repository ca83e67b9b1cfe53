/*
 * Exposes the Vulkan queue handle held by this partial class.
 */
using TerraFX.Interop.Vulkan;

internal partial class DeviceQueue
{
	private readonly VkQueue _queue;

	public VkQueue Queue => _queue;
}
