using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for a MySQL server, stored under the MySql type value (its settings editor names it).
    /// </summary>
    public class MySqlPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public MySqlPamProviderTypeDescriptor() : base("MySQL PAM Provider", PamConnectionType.MySql, SvgNames.MySQL)
        {
        }
    }
}
