using System.Security.Permissions;

namespace Core
{
    /// <summary>
    /// IMsRdpDeviceCollection interface.
    /// 
    /// Represents a device collection
    /// </summary>
    public interface IMsRdpDeviceCollection
    {
        /// <summary>
        /// Refresh the list.
        /// </summary>
        void RescanDevices(bool vboolDynRedir);
        /// <summary>
        /// Get the device Count.
        /// </summary>
        uint DeviceCount { get; }
        /// <summary>
        /// Get a device from the collection.
        /// </summary>
        /// <param name="index"> device index </param>
        IMsRdpDevice DeviceByIndex(uint index);
        /// <summary>
        /// Get a device from the collection.
        /// </summary>
        /// <param name="devInstanceId"> device instance id </param>
        IMsRdpDevice DeviceById(string devInstanceId);
    }
}
