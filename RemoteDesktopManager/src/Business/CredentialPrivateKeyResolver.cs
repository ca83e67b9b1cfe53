/*
 * Resolves a credential entry that holds a private key. It copies the override username and
 * password into the result, then places the key on the owner connection. After the base Execute
 * runs, the owner's connection type descriptor decides where the key goes. Types that support
 * private keys get it on their terminal, FTP, PuTTY, SCP or WebDav settings. The two data source
 * update types keep it in DataPrivateKey instead. Execute returns false only when resolution is
 * disabled.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPrivateKeyResolver : CredentialResolver
    {
        public CredentialPrivateKeyResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Interactive)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
            {
                return false;
            }

            // The base Execute always runs first, and its return value is ignored.
            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;

            // These are assigned before the descriptor lookup, so they are set even when no
            // descriptor is found.
            this.UserName = credentialsConnection.PrivateKeyOverrideUsername;
            this.Password = credentialsConnection.PrivateKeyOverridePassword;
            
            ConnectionTypeDescriptor descriptor = Kernel.ConnectionTypeService.Find(owner);

            // With no descriptor the key is applied nowhere, but resolution still reports success.
            if (descriptor == null)
            {
                return true;
            }

            if (descriptor.SupportPrivateKey)
            {
                // A type that supports keys but is not listed falls to default, and true is still
                // returned.
                switch (owner.ConnectionType)
                {
                    case ConnectionType.Telnet:
                    case ConnectionType.SSHShell:
                    case ConnectionType.Mosh:
                        {
                            owner.Terminal.SetPrivateKey(credentialsConnection.ToPrivateKey());
                            break;
                        }
                    case ConnectionType.FTP:
                    case ConnectionType.SSHFileTransfer:
                    {
                        owner.Ftp.SetPrivateKey(credentialsConnection.ToPrivateKey());
                        break;
                    }
                    case ConnectionType.PPK:
                    {
                        owner.Putty.SetPrivateKey(credentialsConnection.ToPrivateKey());
                        break;
                    }
                    case ConnectionType.SCP:
                    {
                        owner.Scp.SetPrivateKey(credentialsConnection.ToPrivateKey());
                        break;
                    }
                    case ConnectionType.WebDav:
                    {
                        owner.WebDav.SetPrivateKey(credentialsConnection.ToPrivateKey());
                        break;
                    }
                    default:
                        break;
                }

                return true;
            }

            // This is reached only when the descriptor does not support private keys.
            if (descriptor.ConnectionType == ConnectionType.DataSourceUpdateGenerator ||
                descriptor.ConnectionType == ConnectionType.DataSourceUpdateExecutor)
            {
                this.DataPrivateKey = credentialsConnection.ToPrivateKey();
            }
            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            return false;
        }
    }
}
