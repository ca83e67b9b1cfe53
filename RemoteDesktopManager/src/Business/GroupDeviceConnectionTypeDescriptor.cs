using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for devices.
    /// </summary>
    public class GroupDeviceConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Constructors
        public GroupDeviceConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Device, GroupConnectionType.Device, SvgNames.FolderDevice, SvgNames.Device)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
