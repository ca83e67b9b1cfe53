using TerraFX.Interop.Vulkan;
using static TerraFX.Interop.Vulkan.Vulkan;

internal partial class KeyedMutex
{
	/// <summary>
	/// Creates both semaphores on the shared Vulkan device. A copy (ImportedImage.CopyTo) waits on
	/// Semaphore1 and signals Semaphore2; a reader waits on Semaphore2 and signals Semaphore1 back.
	/// With released set, Semaphore1 starts signaled, so the first copy does not wait for a reader.
	/// </summary>
	public unsafe KeyedMutex(bool released)
	{
		var device = VulkanContext.Instance!.Device;
		var createInfo = new VkSemaphoreCreateInfo
		{
			sType = VkStructureType.VK_STRUCTURE_TYPE_SEMAPHORE_CREATE_INFO
		};
		VkSemaphore semaphore;
		vkCreateSemaphore(device, &createInfo, null, &semaphore).ThrowIfFailed();
		Semaphore1 = semaphore;
		vkCreateSemaphore(device, &createInfo, null, &semaphore).ThrowIfFailed();
		Semaphore2 = semaphore;
		if (released)
			WaitForAcquire();
	}

	/// <summary>
	/// A reader takes the image: its work waits on Semaphore2, the last copy's signal (the bridge of
	/// SignalRelease is waited on).
	/// </summary>
	public void Signal()
	{
		SignalRelease();
	}

	/// <summary>
	/// The reader hands the image back by signaling Semaphore1 (the bridge of WaitForAcquire is
	/// signaled), which lets the next copy through.
	/// </summary>
	public void Reset()
	{
		WaitForAcquire();
	}
}
