/*
 * Records one-shot Vulkan command buffers on a single queue, submits them, and keeps each one
 * until its fence signals. Begin first frees any finished buffers, then allocates a new primary
 * buffer with its own fence from the shared pool and starts recording. Disposing the returned
 * RecordedCommands ends recording and submits it, waiting on and signalling semaphores taken from
 * an attached KeyedMutex. Submitted buffers wait in a FIFO; ReleaseCompleted frees them in
 * submission order and stops at the first whose fence has not signalled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TerraFX.Interop.Vulkan;
using static TerraFX.Interop.Vulkan.Vulkan;

internal class CommandRecorder
{
	private readonly VkCommandPool _commandPool;
	/// <summary>
	/// Submitted buffers in submission order. They are freed only from the front, so one unfinished
	/// buffer keeps later finished ones alive until it completes.
	/// </summary>
	private readonly ConcurrentQueue<RecordedCommands> _usedCommandBuffers;
	
	public unsafe CommandRecorder(VkDevice device, VkQueue queue, uint queueFamilyIndex)
	{
		Device = device;
		Queue = queue;
		var commandPoolCreateInfo = new VkCommandPoolCreateInfo
		{
			sType = VkStructureType.VK_STRUCTURE_TYPE_COMMAND_POOL_CREATE_INFO,
			queueFamilyIndex = queueFamilyIndex,
			flags = VkCommandPoolCreateFlags.VK_COMMAND_POOL_CREATE_RESET_COMMAND_BUFFER_BIT
		};
		// The field is pinned so its address can be handed to the native create call.
		fixed (VkCommandPool* pCommandPool = &_commandPool)
			vkCreateCommandPool(device, &commandPoolCreateInfo, null, pCommandPool);
		_usedCommandBuffers = new ConcurrentQueue<RecordedCommands>();
	}
	
	public VkDevice Device { get; }
	public VkQueue Queue { get; }
	public unsafe RecordedCommands Begin()
	{
		// Finished buffers are reclaimed before each new allocation, so the pool only grows while
		// submissions are still running on the GPU.
		ReleaseCompleted();
		var commandBufferBeginInfo = new VkCommandBufferBeginInfo
		{
			sType = VkStructureType.VK_STRUCTURE_TYPE_COMMAND_BUFFER_BEGIN_INFO,
			flags = VkCommandBufferUsageFlags.VK_COMMAND_BUFFER_USAGE_ONE_TIME_SUBMIT_BIT
		};
		var commandBuffer = new RecordedCommands(this);
		vkBeginCommandBuffer(
			commandBuffer.CommandBuffer, 
			&commandBufferBeginInfo);
		return commandBuffer;
	}
	public void ReleaseCompleted()
	{
		// A buffer with no SubmittedFence counts as not signalled, so it would block the loop
		// here.
		while (_usedCommandBuffers.TryPeek(out var peek) && peek.IsSignaled)
		{
			peek.Release();
			_usedCommandBuffers.TryDequeue(out _);
		}
	}
	public unsafe void Submit(
		RecordedCommands commandBuffer,
		ReadOnlySpan<VkSemaphore> waitSemaphores,
		ReadOnlySpan<VkSemaphore> signalSemaphores,
		VkFence? fence = null,
		nint pNext = 0)
	{
		// Recording ends here, so nothing may be recorded into this buffer after Submit.
		vkEndCommandBuffer(commandBuffer.CommandBuffer);
		// Dispose passes the buffer's own fence, so in that path this is the same fence either
		// way.
		var lFence = fence ?? commandBuffer.Fence;
		commandBuffer.SubmittedFence = lFence;
		// vkQueueSubmit needs an unsignalled fence. The reset makes that true even if this fence
		// was signalled before.
		vkResetFences(Device, 1, &lFence);
		// The spans are copied into stack memory because VkSubmitInfo takes raw pointers; an empty
		// span gives a count of zero.
		var waitSemaphorePtr = stackalloc VkSemaphore[waitSemaphores.Length];
		for (int i = 0; i < waitSemaphores.Length; i++)
			waitSemaphorePtr[i] = waitSemaphores[i];
		var signalSemaphorePtr = stackalloc VkSemaphore[signalSemaphores.Length];
		for (int i = 0; i < signalSemaphores.Length; i++)
			signalSemaphorePtr[i] = signalSemaphores[i];
		var commandBufferPtr = commandBuffer.CommandBuffer;
		// There is one stage mask entry, which matches the single wait semaphore that Dispose
		// passes at most.
		var pipelineStageFlags = stackalloc VkPipelineStageFlags[1] { VkPipelineStageFlags.VK_PIPELINE_STAGE_ALL_GRAPHICS_BIT };
		var submitInfo = new VkSubmitInfo
		{
			sType = VkStructureType.VK_STRUCTURE_TYPE_SUBMIT_INFO,
			commandBufferCount = 1,
			waitSemaphoreCount = (uint)waitSemaphores.Length,
			pWaitSemaphores = waitSemaphorePtr,
			pSignalSemaphores = signalSemaphorePtr,
			signalSemaphoreCount = (uint)signalSemaphores.Length,
			pCommandBuffers = &commandBufferPtr,
			pWaitDstStageMask = pipelineStageFlags,
			pNext = (void*)pNext
		};
		vkQueueSubmit(Queue, 1, &submitInfo, lFence);
		// The buffer is queued only after submission, so ReleaseCompleted can free it once its
		// fence signals.
		_usedCommandBuffers.Enqueue(commandBuffer);
	}

	/// <summary>
	/// One primary command buffer plus its own fence. Dispose submits the buffer instead of freeing
	/// it; Release frees it later.
	/// </summary>
	public class RecordedCommands : IDisposable
	{
		private readonly CommandRecorder _owner;
		private readonly VkCommandBuffer _commandBuffer;
		private VkFence _fence;

		/// <summary>
		/// The fence used for the actual submission. It stays default until Submit runs, which
		/// keeps IsSignaled false.
		/// </summary>
		public VkFence SubmittedFence { get; set; }
		/// <summary>
		/// Raw pNext chain pointer that Dispose forwards into VkSubmitInfo.
		/// </summary>
		public nint SubmitNext { get; set; }
		/// <summary>
		/// At submit, Semaphore1 becomes a wait semaphore and Semaphore2 a signal semaphore.
		/// </summary>
		public KeyedMutex? UsedSemaphoreBridges { get; set; }

		public bool IsSignaled =>
			SubmittedFence != default(VkFence) &&
			vkGetFenceStatus(_owner.Device, SubmittedFence) == VkResult.VK_SUCCESS;

		public unsafe RecordedCommands(CommandRecorder owner)
		{
			_owner = owner;
			var commandBufferAllocateInfo = new VkCommandBufferAllocateInfo
			{
				sType = VkStructureType.VK_STRUCTURE_TYPE_COMMAND_BUFFER_ALLOCATE_INFO,
				commandBufferCount = 1,
				commandPool = _owner._commandPool,
				level = VkCommandBufferLevel.VK_COMMAND_BUFFER_LEVEL_PRIMARY
			};
			fixed (VkCommandBuffer* pCommandBuffer = &_commandBuffer)
				vkAllocateCommandBuffers(_owner.Device, &commandBufferAllocateInfo, pCommandBuffer);
			var fenceCreateInfo = new VkFenceCreateInfo
			{
				sType = VkStructureType.VK_STRUCTURE_TYPE_FENCE_CREATE_INFO,
				flags = 0
			};
			fixed (VkFence* pFence = &_fence)
				vkCreateFence(_owner.Device, &fenceCreateInfo, null, pFence);
		}

		public VkCommandBuffer CommandBuffer => _commandBuffer;
		public VkFence Fence => _fence;

		public void Dispose()
		{
			// A default handle in either slot means no semaphore on that side; without a bridge
			// the submit uses neither.
			ReadOnlySpan<VkSemaphore> waitSemaphores =
				UsedSemaphoreBridges != null && UsedSemaphoreBridges.Semaphore1 != default(VkSemaphore)
					? new[] { UsedSemaphoreBridges.Semaphore1 }
					: ReadOnlySpan<VkSemaphore>.Empty;
			ReadOnlySpan<VkSemaphore> signalSemaphores =
				UsedSemaphoreBridges != null && UsedSemaphoreBridges.Semaphore2 != default(VkSemaphore)
					? new[] { UsedSemaphoreBridges.Semaphore2 }
					: ReadOnlySpan<VkSemaphore>.Empty;
			_owner.Submit(this, waitSemaphores, signalSemaphores, _fence, SubmitNext);
		}

		public unsafe void WaitForCompletion()
		{
			// Release sets _fence to default, so waiting on a released buffer does nothing.
			if (_fence != default(VkFence) && !IsSignaled)
			{
				var fence = _fence;
				// Waits with no timeout until the GPU finishes the buffer.
				vkWaitForFences(_owner.Device, 1, &fence, VK_TRUE, ulong.MaxValue);
			}
		}

		/// <summary>
		/// ReleaseCompleted calls this only after the fence has signalled. Clearing _fence
		/// afterwards makes later WaitForCompletion calls no-ops.
		/// </summary>
		public unsafe void Release()
		{
			var commandBuffer = _commandBuffer;
			vkFreeCommandBuffers(_owner.Device, _owner._commandPool, 1, &commandBuffer);
			vkDestroyFence(_owner.Device, _fence, null);
			_fence = default;
		}
	}
}
