/*
 * Describes GoToAssist as a deprecated web page connection type that supports credentials. Its
 * user name accessors work on the Email field of the connection's GotoAssist settings, and its
 * password accessors work on the Password field.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoToAssistConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public GoToAssistConnectionTypeDescriptor() : base(Properties.BusinessResources.ConnectionType_GoToAssist, ConnectionType.GoToAssist, SvgNames.GoToAssist)
        {
            ConnectionCategory = ConnectionCategory.WebPage;

            SupportConnectionOverrides = true;
            SupportCredentialRepository = true;
            SupportCredentials = true;
            IsDeprecated = true;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.All)
        {
            return connection.GotoAssist.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            // The e-mail address serves as the user name for this type, so SetHostUserName writes
            // into the same field.
            return connection.GotoAssist.Email;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            // Returns false when there is no connection to store into, and true once the password
            // is written.
            if (connection is null) 
                return false;

            connection.GotoAssist.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string email)
        {
            connection.GotoAssist.Email = email;
        }
    }
}
