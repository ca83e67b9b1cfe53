using Metal;

namespace Daldevel.RemoteDesktopManager
{
    public static class MetalRendererHelper
    {
        /// <summary>
        /// With favorLowPower the first low-power device found is returned; otherwise, or if none
        /// exists, the system default is returned.
        /// </summary>
        public static IMTLDevice GetMetalDevice(bool favorLowPower = false)
        {
            if (favorLowPower)
            {
                foreach (var device in MTLDevice.GetAllDevices())
                {
                    if (device.LowPower)
                        return device;
                }
            }

            return MTLDevice.SystemDefault;
        }

        /// <summary>
        /// Levels of a full mip chain for a width × height texture: one per halving of the larger side, down to 1.
        /// </summary>
        public static nuint MipLevelCount(int width, int height)
        {
            return (nuint)(System.Math.Floor(System.Math.Log2(System.Math.Max(1, System.Math.Max(width, height)))) + 1);
        }
    }
}
