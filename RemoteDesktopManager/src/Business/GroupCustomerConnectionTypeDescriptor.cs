using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for customers, with their own variable mode and prefix.
    /// </summary>
    public class GroupCustomerConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Properties

        public override VariableMode VariableMode => VariableMode.Customer;

        public override string VariablePrefix => "CUSTOMER";
        #endregion

        #region Constructors
        public GroupCustomerConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Customer, GroupConnectionType.Customer, SvgNames.FolderCustomer, SvgNames.Customer)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
