using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for a SQL Server instance, stored under the SqlServer type value (its settings editor names it).
    /// </summary>
    public class SqlServerPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public SqlServerPamProviderTypeDescriptor() : base("SQL Server PAM Provider", PamConnectionType.SqlServer, SvgNames.SQLServer)
        {
        }
    }
}
