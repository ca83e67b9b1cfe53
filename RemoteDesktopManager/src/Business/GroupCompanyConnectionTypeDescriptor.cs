using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for companies, with their own variable mode and prefix.
    /// </summary>
    public class GroupCompanyConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Properties

        public override VariableMode VariableMode => VariableMode.Company;

        public override string VariablePrefix => "COMPANY";
        #endregion

        #region Constructors
        public GroupCompanyConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Company, GroupConnectionType.Company, SvgNames.FolderCompany, SvgNames.Company)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
