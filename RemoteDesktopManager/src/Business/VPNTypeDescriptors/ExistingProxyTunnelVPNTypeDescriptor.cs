/*
 * Describes the existing proxy tunnel VPN application, placed in the existing category with a
 * proxy tunnel icon. It keeps no credentials of its own. The domain, password and user name
 * getters always return null whatever connection is passed, and the three setters discard their
 * values. Writing a user name and then reading it back therefore still gives null.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class ExistingProxyTunnelVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ExistingProxyTunnelVPNTypeDescriptor() : base(BusinessResources.VPNApplication_ExistingProxyTunnel, SvgNames.ProxyTunnel)
        {
            Category = VPNTypeCategory.Existing;
        }

        public override VPNApplication Application => VPNApplication.ExistingProxyTunnel;

        public override bool Existing => true;

        public override string GetDomain(Connection connection)
        {
            return null;
        }

        public override string GetPassword(Connection connection)
        {
            return null;
        }

        public override string GetUserName(Connection connection)
        {
            return null;
        }

        /// <summary>
        /// Leaves the connection untouched, so passing a null connection is harmless here and in
        /// the other two setters.
        /// </summary>
        public override void SetDomain(Connection connection, string domain)
        {

        }

        public override void SetPassword(Connection connection, string password)
        {

        }

        public override void SetUserName(Connection connection, string userName)
        {

        }

    }
}
