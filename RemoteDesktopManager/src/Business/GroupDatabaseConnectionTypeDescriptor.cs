using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for databases, with their own variable mode and prefix.
    /// </summary>
    public class GroupDatabaseConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Properties

        public override VariableMode VariableMode => VariableMode.Database;

        public override string VariablePrefix => "DATABASE";
        #endregion

        #region Constructors
        public GroupDatabaseConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Database, GroupConnectionType.Database, SvgNames.FolderDatabase, SvgNames.Database)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
