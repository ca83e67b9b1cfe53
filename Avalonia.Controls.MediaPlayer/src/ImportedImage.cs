/*
 * Wraps a 2D color Vulkan image together with its memory and view. The memory is either plain,
 * exportable, or imported from a Win32 handle. Create builds the image, allocates and binds
 * device-local memory, and makes a view; the constructor then submits a barrier that moves the
 * image into shader-read layout. CurrentLayout is tracked on the CPU and updated by every barrier
 * that RecordBarrier records, and later transitions and copies use it as their source layout.
 * _lastCommands holds the most recent submission that touches the image, and Dispose waits for it
 * before destroying anything.
 */
using System;
using TerraFX.Interop.Vulkan;
using static TerraFX.Interop.Vulkan.Vulkan;

internal class ImportedImage : IDisposable
{
	/// <summary>
	/// Equals uint.MaxValue, Vulkan's VK_QUEUE_FAMILY_IGNORED. It is used on both sides of every
	/// barrier, so no queue ownership transfer takes place.
	/// </summary>
	public const uint IgnoredQueueFamily = 4294967295u;

	private readonly bool _exportable;
	/// <summary>
	/// Most recent submitted command buffer that uses this image; Dispose waits on it.
	/// </summary>
	private CommandRecorder.RecordedCommands? _lastCommands;

	public ImportedImage(
		VkDevice device,
		VkImage image,
		VkDeviceMemory memory,
		VkImageView imageView,
		VkFormat format,
		ulong size,
		int width,
		int height,
		uint mipLevels,
		VkImageTiling tiling,
		VkImageUsageFlags usage,
		VkSharingMode sharingMode,
		bool exportable)
	{
		Device = device;
		Image = image;
		Memory = memory;
		ImageView = imageView;
		Format = format;
		Size = size;
		Width = width;
		Height = height;
		MipLevels = mipLevels;
		Tiling = tiling;
		Usage = usage;
		SharingMode = sharingMode;
		_exportable = exportable;
		var context = VulkanContext.Instance!;
		// The inner using disposes first, so the barrier is submitted while the device lock is
		// still held.
		using (context.LockDevice())
		using (var commandBuffer = context.CommandPool.Begin())
		{
			// UNDEFINED as the old layout lets the driver discard existing contents. Every mip
			// level is transitioned.
			RecordBarrier(
				commandBuffer,
				this,
				VkImageLayout.VK_IMAGE_LAYOUT_UNDEFINED,
				VkAccessFlags.VK_ACCESS_COLOR_ATTACHMENT_READ_BIT,
				VkImageLayout.VK_IMAGE_LAYOUT_SHADER_READ_ONLY_OPTIMAL,
				VkAccessFlags.VK_ACCESS_COLOR_ATTACHMENT_READ_BIT,
				mipLevels);
			// The buffer is submitted when the using block ends. The reference is kept so Dispose
			// can wait for it.
			_lastCommands = commandBuffer;
		}
	}

	public VkDevice Device { get; }
	public VkImage Image { get; }
	public VkDeviceMemory Memory { get; }
	public VkImageView ImageView { get; }
	public VkFormat Format { get; }
	public ulong Size { get; }
	public int Width { get; }
	public int Height { get; }
	public uint MipLevels { get; }
	public VkImageTiling Tiling { get; }
	public VkImageUsageFlags Usage { get; }
	public VkSharingMode SharingMode { get; }
	/// <summary>
	/// Set when a barrier is recorded, not when the GPU runs it. Recording order must therefore
	/// match submission order.
	/// </summary>
	public VkImageLayout CurrentLayout { get; set; }

	public unsafe void Dispose()
	{
		using (VulkanContext.Instance!.LockDevice())
		{
			// Waiting first ensures the GPU is no longer using the image. The view is destroyed
			// before the image, and the image before its memory.
			_lastCommands?.WaitForCompletion();
			_lastCommands = null;
			vkDestroyImageView(Device, ImageView, null);
			vkDestroyImage(Device, Image, null);
			vkFreeMemory(Device, Memory, null);
		}
	}

	/// <summary>
	/// Uses broad access masks on both sides so one call fits the transfer, sampling and attachment
	/// uses seen here.
	/// </summary>
	public void TransitionLayout(CommandRecorder.RecordedCommands commandBuffer, VkImageLayout fromLayout, VkImageLayout toLayout)
	{
		RecordBarrier(
			commandBuffer,
			this,
			fromLayout,
			VkAccessFlags.VK_ACCESS_COLOR_ATTACHMENT_READ_BIT | VkAccessFlags.VK_ACCESS_TRANSFER_WRITE_BIT,
			toLayout,
			VkAccessFlags.VK_ACCESS_COLOR_ATTACHMENT_READ_BIT | VkAccessFlags.VK_ACCESS_TRANSFER_READ_BIT | VkAccessFlags.VK_ACCESS_TRANSFER_WRITE_BIT | VkAccessFlags.VK_ACCESS_SHADER_READ_BIT,
			MipLevels);
	}

	internal static unsafe void RecordBarrier(
		CommandRecorder.RecordedCommands commandBuffer,
		ImportedImage image,
		VkImageLayout sourceLayout,
		VkAccessFlags sourceAccessMask,
		VkImageLayout destinationLayout,
		VkAccessFlags destinationAccessMask,
		uint mipLevels)
	{
		// Covers mip levels 0 to mipLevels-1 of layer 0, since baseMipLevel defaults to 0.
		var subresourceRange = new VkImageSubresourceRange
		{
			aspectMask = VkImageAspectFlags.VK_IMAGE_ASPECT_COLOR_BIT,
			levelCount = mipLevels,
			layerCount = 1
		};
		var barrier = new VkImageMemoryBarrier
		{
			sType = VkStructureType.VK_STRUCTURE_TYPE_IMAGE_MEMORY_BARRIER,
			srcAccessMask = sourceAccessMask,
			dstAccessMask = destinationAccessMask,
			oldLayout = sourceLayout,
			newLayout = destinationLayout,
			srcQueueFamilyIndex = IgnoredQueueFamily,
			dstQueueFamilyIndex = IgnoredQueueFamily,
			image = image.Image,
			subresourceRange = subresourceRange
		};
		// ALL_COMMANDS on both sides makes this a full pipeline wait.
		vkCmdPipelineBarrier(
			commandBuffer.CommandBuffer,
			VkPipelineStageFlags.VK_PIPELINE_STAGE_ALL_COMMANDS_BIT,
			VkPipelineStageFlags.VK_PIPELINE_STAGE_ALL_COMMANDS_BIT,
			0,
			0, null,
			0, null,
			1, &barrier);
		// The image records its new layout so the next barrier or copy can use it as the source
		// layout.
		image.CurrentLayout = destinationLayout;
	}

	public static unsafe ImportedImage Create(
		int width,
		int height,
		VkImportMemoryWin32HandleInfoKHR importInfo = default,
		VkExternalMemoryImageCreateInfo externalMemoryInfo = default,
		bool rgba = true,
		bool exportable = false,
		uint mipLevels = 0)
	{
		// Zero asks for a computed count. For example, 1920x1080 gives floor(log2(1920)) + 1 = 11
		// levels.
		mipLevels = mipLevels == 0
			? (uint)Math.Floor(Math.Log(Math.Max(width, height), 2)) + 1
			: mipLevels;
		var device = VulkanContext.Instance!.Device;
		// Memory taken from an imported handle cannot also be allocated as exportable.
		if (exportable && (nint)importInfo.handle != 0)
			throw new InvalidOperationException("An imported VulkanImage can't be exported");

		// The rgba flag picks RGBA or BGRA byte order. External memory info is chained only when
		// its sType is set, so a default struct gives a plain image.
		var imageCreateInfo = new VkImageCreateInfo
		{
			sType = VkStructureType.VK_STRUCTURE_TYPE_IMAGE_CREATE_INFO,
			imageType = VkImageType.VK_IMAGE_TYPE_2D,
			extent = new VkExtent3D
			{
				width = (uint)width,
				height = (uint)height,
				depth = 1
			},
			mipLevels = mipLevels,
			arrayLayers = 1,
			format = rgba ? VkFormat.VK_FORMAT_R8G8B8A8_UNORM : VkFormat.VK_FORMAT_B8G8R8A8_UNORM,
			tiling = VkImageTiling.VK_IMAGE_TILING_OPTIMAL,
			initialLayout = VkImageLayout.VK_IMAGE_LAYOUT_UNDEFINED,
			usage = VkImageUsageFlags.VK_IMAGE_USAGE_TRANSFER_SRC_BIT
			        | VkImageUsageFlags.VK_IMAGE_USAGE_TRANSFER_DST_BIT
			        | VkImageUsageFlags.VK_IMAGE_USAGE_SAMPLED_BIT
			        | VkImageUsageFlags.VK_IMAGE_USAGE_COLOR_ATTACHMENT_BIT,
			sharingMode = VkSharingMode.VK_SHARING_MODE_EXCLUSIVE,
			samples = VkSampleCountFlags.VK_SAMPLE_COUNT_1_BIT,
			pNext = externalMemoryInfo.sType != 0 ? &externalMemoryInfo : null
		};
		VkImage image;
		// This runs before the try block because nothing needs cleanup if image creation fails.
		vkCreateImage(device, &imageCreateInfo, null, &image).ThrowIfFailed();
		VkDeviceMemory memory = default;
		ulong size = 0;
		VkImageView imageView = default;
		try
		{
		var physicalDevice = VulkanContext.Instance!.PhysicalDevice;
		VkMemoryRequirements memoryRequirements;
		vkGetImageMemoryRequirements(device, image, &memoryRequirements);

		// Three allocation paths: import from a handle, export through externalMemoryInfo, or
		// plain device-local memory. Each uses the size from the image's memory requirements.
		if ((nint)importInfo.handle != 0)
		{
			var dedicatedAllocateInfo = new VkMemoryDedicatedAllocateInfo
			{
				sType = VkStructureType.VK_STRUCTURE_TYPE_MEMORY_DEDICATED_ALLOCATE_INFO,
				image = image
			};
			// A pNext chain the caller already set is kept as is. Otherwise the
			// dedicated-allocation info is chained behind the import info.
			if (importInfo.pNext == null)
				importInfo.pNext = &dedicatedAllocateInfo;
			var memoryAllocateInfo = new VkMemoryAllocateInfo
			{
				sType = VkStructureType.VK_STRUCTURE_TYPE_MEMORY_ALLOCATE_INFO,
				pNext = &importInfo,
				allocationSize = memoryRequirements.size,
				memoryTypeIndex = (uint)FindMemoryType(
					physicalDevice,
					memoryRequirements.memoryTypeBits,
					VkMemoryPropertyFlags.VK_MEMORY_PROPERTY_DEVICE_LOCAL_BIT)
			};
			vkAllocateMemory(device, &memoryAllocateInfo, null, &memory).ThrowIfFailed();
			size = memoryAllocateInfo.allocationSize;
		}
		else if (externalMemoryInfo.sType != 0)
		{
			var dedicatedAllocateInfo = new VkMemoryDedicatedAllocateInfo
			{
				sType = VkStructureType.VK_STRUCTURE_TYPE_MEMORY_DEDICATED_ALLOCATE_INFO,
				image = image
			};
			// For export, the dedicated-allocation info is chained behind the export info, which
			// uses the same handle types the image was created with.
			var exportMemoryAllocateInfo = new VkExportMemoryAllocateInfo
			{
				sType = VkStructureType.VK_STRUCTURE_TYPE_EXPORT_MEMORY_ALLOCATE_INFO,
				pNext = &dedicatedAllocateInfo,
				handleTypes = externalMemoryInfo.handleTypes
			};
			var memoryAllocateInfo = new VkMemoryAllocateInfo
			{
				sType = VkStructureType.VK_STRUCTURE_TYPE_MEMORY_ALLOCATE_INFO,
				pNext = &exportMemoryAllocateInfo,
				allocationSize = memoryRequirements.size,
				memoryTypeIndex = (uint)FindMemoryType(
					physicalDevice,
					memoryRequirements.memoryTypeBits,
					VkMemoryPropertyFlags.VK_MEMORY_PROPERTY_DEVICE_LOCAL_BIT)
			};
			vkAllocateMemory(device, &memoryAllocateInfo, null, &memory).ThrowIfFailed();
			size = memoryAllocateInfo.allocationSize;
		}
		else
		{
			var memoryAllocateInfo = new VkMemoryAllocateInfo
			{
				sType = VkStructureType.VK_STRUCTURE_TYPE_MEMORY_ALLOCATE_INFO,
				allocationSize = memoryRequirements.size,
				memoryTypeIndex = (uint)FindMemoryType(
					physicalDevice,
					memoryRequirements.memoryTypeBits,
					VkMemoryPropertyFlags.VK_MEMORY_PROPERTY_DEVICE_LOCAL_BIT)
			};
			vkAllocateMemory(device, &memoryAllocateInfo, null, &memory).ThrowIfFailed();
			size = memoryAllocateInfo.allocationSize;
		}

		// Binds at offset 0, so the whole allocation belongs to this image.
		vkBindImageMemory(device, image, memory, 0);

		// The view covers only mip level 0, even when the image has more levels.
		var imageViewCreateInfo = new VkImageViewCreateInfo
		{
			sType = VkStructureType.VK_STRUCTURE_TYPE_IMAGE_VIEW_CREATE_INFO,
			format = imageCreateInfo.format,
			image = image,
			components = default,
			subresourceRange = new VkImageSubresourceRange
			{
				aspectMask = VkImageAspectFlags.VK_IMAGE_ASPECT_COLOR_BIT,
				baseMipLevel = 0,
				baseArrayLayer = 0,
				layerCount = 1,
				levelCount = 1
			},
			viewType = VkImageViewType.VK_IMAGE_VIEW_TYPE_2D
		};
		vkCreateImageView(device, &imageViewCreateInfo, null, &imageView).ThrowIfFailed();
		}
		catch
		{
			// Null handles are ignored by these calls, so this is safe at any point of the setup.
			vkDestroyImageView(device, imageView, null);
			vkDestroyImage(device, image, null);
			vkFreeMemory(device, memory, null);
			throw;
		}

		// The constructor records and submits the initial layout barrier.
		return new ImportedImage(
			device,
			image,
			memory,
			imageView,
			imageCreateInfo.format,
			size,
			width,
			height,
			mipLevels,
			imageCreateInfo.tiling,
			imageCreateInfo.usage,
			imageCreateInfo.sharingMode,
			exportable);
	}

	/// <summary>
	/// Returns the lowest index allowed by typeBits whose flags include every requested flag, or -1
	/// if none matches. For example, typeBits 0b0110 tests only types 1 and 2.
	/// </summary>
	public static unsafe int FindMemoryType(VkPhysicalDevice physicalDevice, uint typeBits, VkMemoryPropertyFlags properties)
	{
		VkPhysicalDeviceMemoryProperties memoryProperties;
		vkGetPhysicalDeviceMemoryProperties(physicalDevice, &memoryProperties);
		for (int i = 0; i < memoryProperties.memoryTypeCount; i++)
		{
			if ((typeBits & (1u << i)) == 0)
				continue;
			// 32 is Vulkan's VK_MAX_MEMORY_TYPES, the fixed size of the memoryTypes array.
			var memoryTypes = InlineArrayHelper.InlineArrayAsSpan<VkPhysicalDeviceMemoryProperties._memoryTypes_e__FixedBuffer, VkMemoryType>(
				ref memoryProperties.memoryTypes, 32);
			if ((memoryTypes[i].propertyFlags & properties) == properties)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Records one buffer that moves both images into transfer layouts, copies mip level 0, and
	/// then moves the source to GENERAL and the target to shader-read. The buffer is submitted when
	/// the using block ends.
	/// </summary>
	public unsafe void CopyTo(ImportedImage target, KeyedMutex? mutex = null)
	{
		using (var commandBuffer = VulkanContext.Instance!.CommandPool.Begin())
		{
			TransitionLayout(commandBuffer, CurrentLayout, VkImageLayout.VK_IMAGE_LAYOUT_TRANSFER_SRC_OPTIMAL);
			target.TransitionLayout(commandBuffer, target.CurrentLayout, VkImageLayout.VK_IMAGE_LAYOUT_TRANSFER_DST_OPTIMAL);
			var subresourceLayers = new VkImageSubresourceLayers
			{
				mipLevel = 0,
				aspectMask = VkImageAspectFlags.VK_IMAGE_ASPECT_COLOR_BIT,
				layerCount = 1,
				baseArrayLayer = 0
			};
			// The extent comes from this image's size, so the target must be at least as large.
			var imageCopy = new VkImageCopy
			{
				extent = new VkExtent3D
				{
					width = (uint)Width,
					height = (uint)Height,
					depth = 1
				},
				srcOffset = new VkOffset3D { x = 0, y = 0, z = 0 },
				dstOffset = new VkOffset3D { x = 0, y = 0, z = 0 },
				srcSubresource = subresourceLayers,
				dstSubresource = subresourceLayers
			};
			// When the buffer is submitted, the mutex's Semaphore1 is waited on and its Semaphore2
			// is signalled.
			commandBuffer.UsedSemaphoreBridges = mutex;
			// CurrentLayout here holds the transfer layouts that the barriers just above set.
			vkCmdCopyImage(
				commandBuffer.CommandBuffer,
				Image,
				CurrentLayout,
				target.Image,
				target.CurrentLayout,
				1,
				&imageCopy);
			TransitionLayout(commandBuffer, CurrentLayout, VkImageLayout.VK_IMAGE_LAYOUT_GENERAL);
			target.TransitionLayout(commandBuffer, target.CurrentLayout, VkImageLayout.VK_IMAGE_LAYOUT_SHADER_READ_ONLY_OPTIMAL);
			// Both images keep this buffer so that disposing either one waits for the copy to
			// finish.
			_lastCommands = commandBuffer;
			target._lastCommands = commandBuffer;
		}
	}
}
