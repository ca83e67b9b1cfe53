using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// A window that allows the user to replace the RDP credentials in a prompt if the set credentials are no working. The client can prompt for credentials.
    /// </summary>
    public class RDPCredentialsPromptWindow : BaseModalDialog
    {
        #region Design Field
      [Builder.Object] readonly Entry txtUsername;
      [Builder.Object] readonly Entry txtDomain;
      [Builder.Object] readonly Entry txtPassword;
      [Builder.Object] readonly Label lblTitle;
      [Builder.Object] readonly Image imgCredential;
        #endregion
        readonly Connection connection;

      public RDPCredentialsPromptWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
      {
      }

        private RDPCredentialsPromptWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("RDPCredentialsPromptWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
			
            // The connection name is put into the localized prompt; it must be non-null because
            // connection is used without a check.
            this.lblTitle.Text = String.Format(MsgResources.PleaseEnterYourCredentialsForX, connection.Name);
            this.txtUsername.Text = this.connection.RDP.UserName;
            // Only user name and domain are prefilled; the password field always starts empty.
            this.txtDomain.Text = this.connection.RDP.Domain;
        }

        /// <summary>
        /// Access user entered Username
        /// </summary>
        public string Username { get; private set; }

        /// <summary>
        /// Access to user entered Password.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Access to user entered domain.
        /// </summary>
        public string Domain { get; private set; }

        /// <summary>
        /// Response that the user cancelled.
        /// </summary>
        /// <param name="sender">Node</param>
        /// <param name="args">Unused</param>
        public void OnCancel(object sender, EventArgs args)
        {
            // The entered values are stored even on Cancel, so callers must check the response
            // before using them.
            this.Respond(ResponseType.Cancel);
            this.Username = txtUsername.Text;
            this.Password = txtPassword.Text;
            this.Domain = txtDomain.Text;
            Hide();
        }

        /// <summary>
        /// Response that the user wants to proceed with the modification.
        /// </summary>
        /// <param name="sender">Node</param>
        /// <param name="args">Unused</param>
        public void OnOk(object sender, EventArgs args)
        {
            // Values are copied before Respond so they are already set when the caller's response
            // handling runs.
            this.Username = txtUsername.Text;
            this.Password = txtPassword.Text;
            this.Domain = txtDomain.Text;
            this.Respond(ResponseType.Ok);
            Hide();
        }
    }
}
