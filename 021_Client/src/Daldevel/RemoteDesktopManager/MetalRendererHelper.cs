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
    }
}
