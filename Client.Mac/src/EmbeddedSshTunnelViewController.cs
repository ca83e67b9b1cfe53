/*
 * Hosts an SSH outgoing tunnel inside an embedded view whose content comes from a log view
 * controller. Setup opens an SSH session using the connection's host, port, key and credential,
 * then forwards a local IP and port to a remote port on that same host, logging each step.
 * Keyboard-interactive prompts raised while the session is created are shown through the UI
 * service, and the answers are copied back. Disconnecting stops the tunnel before the base class
 * disconnects.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Rebex.Net;

namespace Daldevel.RemoteDesktopManager
{
    public partial class EmbeddedSshTunnelViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Created in Setup and stopped in Disconnecting.
        /// </summary>
        Business.Ssh.SshOutgoingTunnel _sshTunnel;

        /// <summary>
        /// Supplies the view that LoadView installs as this controller's view.
        /// </summary>
        EmbeddedLogViewController view = new EmbeddedLogViewController();

        public EmbeddedSshTunnelViewController(Business.Connectors.Results.EmbeddedConnectionResult connectionResult) : base(connectionResult, null)
        {
        }
		public override void Disconnecting()
		{
            _sshTunnel.StopTunnel();

			base.Disconnecting();
		}

        public override void LoadView()
        {
            View = view.View;
        }

        public override bool Setup(Business.Connection connection, OpenConnectionMode openConnectionMode)
        {
            _sshTunnel = new Business.Ssh.SshOutgoingTunnel();

            int port = connection.Putty.Port;
            // A zero or negative port falls back to the SSH default, so a configured port of 0
            // connects on 22.
            if (port < 1)
            {
                port = 22;
            }

            WriteLog(UIResources.lblHost + ": " + connection.Putty.Host);
            WriteLog(UIResources.lblPort + ": " + port.ToString());
            WriteLog(UIResources.lblLogin + ": " + connection.Putty.LoginName);

            // Runs before the key checks below so that they see any key file or key data it
            // applies.
            Kernel.PrivateKeyService.ApplyPrivateKey(connection);

            // The file name is logged only when there is no embedded key data; otherwise the
            // embedded label is logged instead.
            if (!String.IsNullOrEmpty(connection.Putty.PrivateKeyFileName))
            {
                if (String.IsNullOrEmpty(connection.Putty.PrivateKeyData))
                {
                    WriteLog(UIResources.lblPrivateKey + ": " + connection.Putty.PrivateKeyFileName);
                }
            }

            if (!string.IsNullOrEmpty(connection.Putty.PrivateKeyData))
            {
                WriteLog(UIResources.lblPrivateKey + ": " + UIResources.lblEmbedded);
            }

            RebexHelper.SSHCredential credential = RebexHelper.GetCredential(connection.Putty.LoginName, connection.Putty.Password, connection.Putty.AlwaysAskForPassword);

            // This is the only path where Setup returns false; the later failures are logged and
            // still return true.
            if (credential == null)
            {
                return false;
            }

            if (!_sshTunnel.CreateSshSession(connection.Putty.Host, port, credential.LoginName, credential.Password, connection.Putty.PrivateKeyFileName, connection.Putty.PrivateKeyData, connection.Putty.PrivateKeyPassPhrase, SshSessionAuthenticating, WriteLog))
            {
                WriteLog(MsgResources.UnableToEstablishASSHSession);
                // A failed session is reported only in the log, and the view still opens.
                return true;
            }

            WriteLog(MsgResources.SSHSessionEstablish);
            WriteLog(UIResources.lblLocalIP + ": " + connection.Putty.SshLocalIp);
            WriteLog(UIResources.lblLocalPort + ": " + connection.Putty.SshLocalPort.ToString());
            WriteLog(UIResources.lblRemotePort + ": " + connection.Putty.SshRemotePort.ToString());

            if (!_sshTunnel.PrepareOutgoingTunnel(connection.Putty.SshLocalIp, connection.Putty.SshLocalPort, connection.Putty.Host, connection.Putty.SshRemotePort))
            {
                WriteLog(MsgResources.UnableToCreateAnOutgoingTunnel);
                return true;
            }

            WriteLog(MsgResources.OutgoingTunnelEstablished);
            return true;
        }


        private void SshSessionAuthenticating(object sender, SshAuthenticationRequestEventArgs e)
        {
            // With no instructions and no items there is nothing to ask, so the request is left
            // unanswered.
            if (String.IsNullOrEmpty(e.Instructions) && e.Items.Count == 0)
            {
                return;
            }

            var promptAuthenticationRequestResult = Kernel.UIService.ShowPromptAuthenticationRequest(e.Items);
            if (promptAuthenticationRequestResult.Cancel == true)
            {
                // Passes the user's cancel back to the SSH library through the event arguments.
                e.Cancel = true;
            }
            else
            {
                foreach (SshAuthenticationRequestItem item in promptAuthenticationRequestResult.Items)
                {
                    // Answers are matched to request items by prompt text, so when two prompts
                    // share the same text only the first one receives a response.
                    SshAuthenticationRequestItem requestItem = e.Items.FirstOrDefault(x => x.Prompt == item.Prompt);
                    if (requestItem != null)
                    {
                        requestItem.Response = item.Response;
                    }

                }
            }
                
        }
    }
}
