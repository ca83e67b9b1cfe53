/*
 * Describes the SQL Server PAM entry type with the SQL Server icon; name, type value and icon are
 * its only differences from the base.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region SqlServerPamDescriptor

    public class SqlServerPamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        public SqlServerPamDescriptor() : base(BusinessResources.PamCredentialType_SqlServer, PamConnectionType.SqlServer, SvgNames.SQLServer)
        {
        }

        #endregion
    }

    #endregion
}
