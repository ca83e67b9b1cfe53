using System.Security.Permissions;

namespace Core
{
    /// <summary>
    /// IMsRdpDevice interface.
    /// 
    /// A COM interface that represents a device on the terminal server.
    /// </summary>
    public interface IMsRdpDevice
    {
        /// <summary>
        /// Get the device instance id.
        /// </summary>
        string DeviceInstanceId { get; }
        /// <summary>
        /// Get the device friendly name.
        /// </summary>
        string FriendlyName { get; }
        /// <summary>
        /// Get the device description.
        /// </summary>
        string DeviceDescription { get; }
        /// <summary>
        /// Get / set the redirection state.
        /// true for redirected and false for not.
        /// </summary>
        bool RedirectionState { get; set; }
    }
}
