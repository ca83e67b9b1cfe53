/*
 * Keeps the removed PAM connection type describable. Its open, custom open, embedded, external,
 * credential, override and batch-edit flags are off, and IsRemoved is set. Its user name and
 * password can still be read from the connection's PAM object, and its user name can be written
 * there.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using Daldevel.RemoteDesktopManager.Managers;

    public class PamConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public PamConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_PAM, ConnectionType.PAM, SvgNames.PAM)
        {
            this.SupportOpen = false;
            this.SupportCustomOpen = false;
            this.SupportEmbedded = false;
            this.SupportExternal = false;
            this.SupportCredentials = false;
            this.SupportConnectionOverrides = false;
            this.SupportBatchEdit = false;
            this.IsDeprecated = false;
            this.IsRemoved = true;
        }

        public override ImagePaletteType ImagePaletteType
        {
            get
            {
                return ImagePaletteType.Color;
            }
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.ResolveWithDescriptor)
        {
            // The null-conditional operator covers only a null connection, which yields null. A
            // connection whose PAM object is null still throws.
            return connection?.PAM.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection?.PAM.Username;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                // A null connection is ignored without raising an error.
                return;
            }

            connection.PAM.Username = userName;
        }
    }
}
