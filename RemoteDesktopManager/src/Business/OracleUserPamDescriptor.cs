/*
 * Describes the Oracle user PAM credential type, and unlike the Cisco, domain admin and MySQL
 * descriptors it uses the generic PAM icon name instead of a product-specific one.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OracleUserPamDescriptor : PamTypeDescriptor
    {
        public OracleUserPamDescriptor() : base(BusinessResources.PamCredentialType_OracleUser
                                            , PamConnectionType.OracleUser
                                            , SvgNames.PAM)
        {
        }
    }
}
