using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for servers.
    /// </summary>
    public class GroupServerConnectionTypeDescriptor : GroupComputerConnectionTypeDescriptor
    {
        #region Constructors
        public GroupServerConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Server, GroupConnectionType.Server, SvgNames.FolderServer, SvgNames.Server)
        {
        }
        #endregion
    }
}
