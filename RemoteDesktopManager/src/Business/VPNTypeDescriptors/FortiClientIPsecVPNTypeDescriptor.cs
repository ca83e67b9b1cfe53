/*
 * Describes the FortiClient IPsec VPN application as an external-category type with its own
 * credential slots. Password and user name are read from and written to the
 * FortiClientIPsecPassword and FortiClientIPsecUserName fields of connection.VPN, not the shared
 * Password and UserName fields. Values entered for another VPN type on the same connection are
 * therefore not picked up here.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class FortiClientIPsecVPNTypeDescriptor : VPNTypeDescriptor
    {
        public FortiClientIPsecVPNTypeDescriptor() : base(BusinessResources.VPNApplication_FortiClientIPsec, SvgNames.FortiClient)
        {
            Category = VPNTypeCategory.External;
        }
        public override VPNApplication Application => VPNApplication.FortiClientIPsec;

        public override bool SupportCredentials => true;

        public override string GetPassword(Connection connection)
        {
            return connection?.VPN.FortiClientIPsecPassword;
        }

        public override string GetUserName(Connection connection)
        {
            return connection?.VPN.FortiClientIPsecUserName;
        }

        /// <summary>
        /// A null connection is ignored and no field is written; the user name setter behaves the
        /// same way.
        /// </summary>
        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.FortiClientIPsecPassword = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.FortiClientIPsecUserName = userName;
        }

    }
}
