/*
 * Describes a VPN link in the existing category with a custom VPN icon, flagged as existing. Only
 * the password and user name setters are overridden here. They write the shared Password and
 * UserName fields of connection.VPN.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class VPNLinkTypeDescriptor : VPNTypeDescriptor
    {
        public VPNLinkTypeDescriptor() : base(BusinessResources.VPNApplication_VPNLink, SvgNames.CustomVPN)
        {
            Category = VPNTypeCategory.Existing;
        }
        public override VPNApplication Application => VPNApplication.VPNLink;

        public override bool Existing => true;
        
        /// <summary>
        /// A null connection is ignored; otherwise the shared VPN Password is replaced.
        /// </summary>
        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Password = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.UserName = userName;
        }

    }
}
