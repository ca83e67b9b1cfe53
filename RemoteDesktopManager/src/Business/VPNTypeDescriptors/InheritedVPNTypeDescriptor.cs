/*
 * Describes an inherited VPN setting: it is flagged as existing, is placed in the external
 * category and uses an inherited icon. It produces no opener and stores no credentials. The
 * getters return empty strings and the setters do nothing.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class InheritedVPNTypeDescriptor : VPNTypeDescriptor
    {
        public InheritedVPNTypeDescriptor() : base(BusinessResources.VPNApplication_Inherited, SvgNames.Inherited)
        {
            Category = VPNTypeCategory.External;
        }

        public override VPNApplication Application => VPNApplication.Inherited;

        public override bool Existing => true;

        /// <summary>
        /// Returns null, so no opener object is created for this type.
        /// </summary>
        public override VPNOpener CreateOpener()
        {
            return null;
        }
        /// <summary>
        /// Returns an empty string rather than null, as the password and user name getters also do,
        /// even for a null connection.
        /// </summary>
        public override string GetDomain(Connection connection)
        {
            return string.Empty;
        }

        public override string GetPassword(Connection connection)
        {
            return string.Empty;
        }

        public override string GetUserName(Connection connection)
        {
            return string.Empty;
        }

        public override void SetDomain(Connection connection, string domain)
        {
        }

        public override void SetPassword(Connection connection, string password)
        {

        }

        public override void SetUserName(Connection connection, string userName)
        {

        }

        /// <summary>
        /// Reports no credential support, which matches setters that store nothing.
        /// </summary>
        public override bool SupportCredentials => false;
    }
}
