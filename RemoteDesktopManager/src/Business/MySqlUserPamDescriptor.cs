/*
 * Describes the MySQL user PAM credential type by passing its resource display name, the MySqlUser
 * connection type and the MySQL icon name to the base class.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class MySqlUserPamDescriptor : PamTypeDescriptor
    {
        public MySqlUserPamDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.PamCredentialType_MySqlUser
                                            , PamConnectionType.MySqlUser
                                            , Managers.SvgNames.MySQL)
        {
        }
    }
}
