using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for identities, with their own variable mode and prefix.
    /// </summary>
    public class GroupIdentityConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Properties

        public override VariableMode VariableMode => VariableMode.Identity;

        public override string VariablePrefix => "IDENTITY";
        #endregion

        #region Constructors
        public GroupIdentityConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Identity, GroupConnectionType.Identity, SvgNames.FolderIdentity, SvgNames.Identity)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
