using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for an Oracle database, stored under the Oracle type value (its settings editor names it).
    /// </summary>
    public class OraclePamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public OraclePamProviderTypeDescriptor() : base("Oracle PAM Provider", PamConnectionType.Oracle, SvgNames.Database)
        {
        }
    }
}
