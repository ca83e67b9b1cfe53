/*
 * Holds two semaphores applied at command-buffer submit: Semaphore1 on the wait side and
 * Semaphore2 on the signal side. Each helper submits an empty command buffer whose temporary
 * KeyedMutex holds a single semaphore.
 */
using TerraFX.Interop.Vulkan;
using static TerraFX.Interop.Vulkan.Vulkan;

internal partial class KeyedMutex : System.IDisposable
{
	public VkSemaphore Semaphore1 { get; private set; }
	public VkSemaphore Semaphore2 { get; private set; }

	private KeyedMutex() { }

	public unsafe void Dispose()
	{
		vkDestroySemaphore(VulkanContext.Instance!.Device, Semaphore1, null);
		vkDestroySemaphore(VulkanContext.Instance!.Device, Semaphore2, null);
	}

	public void WaitForAcquire()
	{
		WaitOnSemaphore(Semaphore1);
	}

	public void WaitForRelease()
	{
		WaitOnSemaphore(Semaphore2);
	}

	private static void WaitOnSemaphore(VkSemaphore semaphore)
	{
		// Putting the semaphore in the Semaphore2 slot makes this submission signal it, not wait
		// on it.
		var semaphoreBridge = new KeyedMutex { Semaphore2 = semaphore };
		using var commandBuffer = VulkanContext.Instance!.CommandPool.Begin();
		commandBuffer.UsedSemaphoreBridges = semaphoreBridge;
	}

	public void SignalAcquire()
	{
		SignalSemaphore(Semaphore1);
	}

	public void SignalRelease()
	{
		SignalSemaphore(Semaphore2);
	}

	private static void SignalSemaphore(VkSemaphore semaphore)
	{
		// Putting the semaphore in the Semaphore1 slot makes this submission wait on it.
		var semaphoreBridge = new KeyedMutex
		{
			Semaphore1 = semaphore
		};
		using var commandBuffer = VulkanContext.Instance!.CommandPool.Begin();
		commandBuffer.UsedSemaphoreBridges = semaphoreBridge;
	}
}
