using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for sites, with their own variable mode and prefix.
    /// </summary>
    public class GroupSiteConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Properties

        public override VariableMode VariableMode => VariableMode.Site;

        public override string VariablePrefix => "SITE";
        #endregion

        #region Constructors
        public GroupSiteConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Site, GroupConnectionType.Site, SvgNames.FolderSite, SvgNames.Site)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
