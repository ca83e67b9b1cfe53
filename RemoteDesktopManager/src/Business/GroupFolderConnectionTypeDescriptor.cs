using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for plain folders: the default kind.
    /// </summary>
    public class GroupFolderConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Constructors
        public GroupFolderConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Folder, GroupConnectionType.Folder, SvgNames.Folder, SvgNames.Group)
        {
        }
        #endregion
    }
}
