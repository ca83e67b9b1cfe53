/*
 * Process-wide holder of the Vulkan device, physical device, instance and graphics queue taken
 * from Avalonia's platform graphics context, along with the shared CommandRecorder. Initialize
 * creates it once, and other classes reach it through Instance.
 */
using System;
using Avalonia.Vulkan;
using TerraFX.Interop.Vulkan;

internal class VulkanContext
    {
	    private readonly IVulkanPlatformGraphicsContext _vkc;
	    private static VulkanContext? _instance;
	    public static VulkanContext? Instance { get => _instance;  set => _instance = value; }
	    public VkDevice Device { get; }
	    public VkPhysicalDevice PhysicalDevice { get; }
	    public VkInstance VulkanInstance { get; }

	    public uint GraphicsQueueIndex { get; }

	    public DeviceQueue DeviceQueue { get; }

	    public CommandRecorder CommandPool { get; }

	    public static void Initialize(IVulkanPlatformGraphicsContext vkc)
	    {
		    if(Instance == null)
			    Instance = new VulkanContext(vkc);
	    }

	    public unsafe VulkanContext(IVulkanPlatformGraphicsContext vkc)
	    {
		    // Raw platform handles are wrapped as TerraFX handle types.
		    Device = new VkDevice((void*)vkc.Device.Handle);
		    PhysicalDevice = new VkPhysicalDevice((void*)vkc.Device.PhysicalDeviceHandle);
		    VulkanInstance = new VkInstance((void*)vkc.Instance.Handle);
		    GraphicsQueueIndex = vkc.Device.GraphicsQueueFamilyIndex;
		    _vkc = vkc;
		    // The queue and command pool are created while the device lock is held.
		    using (LockDevice())
		    {
			    DeviceQueue = new DeviceQueue(_vkc.Device);
			    CommandPool = new CommandRecorder(Device, DeviceQueue.Queue, _vkc.Device.GraphicsQueueFamilyIndex);
		    }
	    }

	    /// <summary>
	    /// Callers dispose the returned object to release the device lock.
	    /// </summary>
	    public IDisposable LockDevice()
	    {
		    return _vkc.Device.Lock();
	    }
    }
