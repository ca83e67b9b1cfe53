using System.Security.Permissions;

namespace Core
{
	/// <summary>
	/// IMsRdpDriveCollection interface.
	/// 
	/// Represents a drive collection
	/// </summary>
	public interface IMsRdpDriveCollection
    {
        /// <summary>
        /// Refresh the list.
        /// </summary>
        void RescanDrives(bool vboolDynRedir);
        /// <summary>
        /// Get the drive Count.
        /// </summary>
        uint DriveCount { get; }
        /// <summary>
        /// Get a drive from the collection.
        /// </summary>
        /// <param name="index"> drive index </param>
        IMsRdpDrive DriveByIndex(uint index);
    }
}
