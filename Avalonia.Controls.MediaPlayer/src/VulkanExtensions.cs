/*
 * Turns any Vulkan result other than VK_SUCCESS into a VulkanException carrying that result code.
 */
using System;
using TerraFX.Interop.Vulkan;

internal static class VulkanExtensions
{
	public static void ThrowIfFailed(this VkResult vkResult)
	{
		if(vkResult != VkResult.VK_SUCCESS)
			throw new VulkanException(vkResult);
	}
}

internal class VulkanException(VkResult vkResult) 
	: Exception($"Vulkan call failed: {vkResult}");
