using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for workstations.
    /// </summary>
    public class GroupWorkstationConnectionTypeDescriptor : GroupComputerConnectionTypeDescriptor
    {
        #region Constructors
        public GroupWorkstationConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Workstation, GroupConnectionType.Workstation, SvgNames.FolderWorkstation, SvgNames.Workstation)
        {
        }
        #endregion
    }
}
