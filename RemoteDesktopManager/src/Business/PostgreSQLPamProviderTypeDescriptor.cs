using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for a PostgreSQL server, stored under the PostgreSQL type value (its settings editor names it).
    /// </summary>
    public class PostgreSQLPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public PostgreSQLPamProviderTypeDescriptor() : base("PostgreSQL PAM Provider", PamConnectionType.PostgreSQL, SvgNames.Database)
        {
        }
    }
}
