/*
 * Shows a quick-search summary of one connection: its name, icon, host and credentials, with copy,
 * open and edit actions. LoadConnectionInControls fills every control and stores the connection
 * that the open and edit handlers later use. The copy handlers copy whatever the fields currently
 * show, so a field emptied because copying isn't supported copies an empty string. AfterButton is
 * raised after an open, and after an edit only when it succeeds.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.DetailViews;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views
{
    public class QuickSearchDescriptionView : BaseView
    {
        [UI] private readonly Label lblConnectionName;
        [UI] private readonly Image imgConnection;

        [UI] private readonly Entry txtHost;
        [UI] private readonly Entry txtUsername;
        [UI] private readonly Entry txtDomain;
        [UI] private readonly Button butCopyHost;
        [UI] private readonly Button butCopyUsername;
        [UI] private readonly Button butCopyDomain;
        [UI] private readonly Button butCopyPassword;
        [UI] private readonly Button butOpen;
        private readonly PasswordEntry txtPassword;
        private readonly PasswordVisibilityButton butPasswordVisibility;
        private readonly MetaStatisticsView metaStatisticsView;

        /// <summary>
        /// Builds a fresh builder, so every instance gets its own widget tree.
        /// </summary>
        public QuickSearchDescriptionView(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        public event EventHandler AfterButton;

        private QuickSearchDescriptionView(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(QuickSearchDescriptionView)))
        {
            // Autoconnect fills the [UI] fields and wires the handlers, so it must run before any
            // field is used.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The visibility button is created first because the password entry takes it as a
            // constructor argument.
            this.butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butPasswordVisibility)));
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), this.butPasswordVisibility);

            base.Add(this.metaStatisticsView = new MetaStatisticsView(this.Engine));
        }

        public Daldevel.RemoteDesktopManager.Business.Connection Connection { get; set; }

        public void LoadConnectionInControls(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // A null connection is ignored, so the values of the previously loaded connection stay
            // on screen.
            if (connection == null)
            {
                return;
            }

            this.Connection = connection;
            this.metaStatisticsView.LoadConnectionInControls(connection);

            // Each capability is worked out once and used twice: to enable its copy button and to
            // decide whether its field is filled or emptied.
            bool supportHost = ActionManager.CanCopyHostName(connection);
            bool supportUsername = ActionManager.CanCopyUserName(this.Engine, connection);
            bool supportDomain = ActionManager.CanCopyDomain(this.Engine, connection);
            bool supportPassword = ActionManager.CanCopyPassword(this.Engine, connection);

            this.butCopyHost.Sensitive = supportHost;
            this.butCopyUsername.Sensitive = supportUsername;
            this.butCopyDomain.Sensitive = supportDomain;
            this.butCopyPassword.Sensitive = supportPassword;

            // Revealing the password is allowed separately from copying it, so the password can be
            // copyable while staying hidden.
            this.butPasswordVisibility.Sensitive = ActionManager.CanViewPassword(this.Engine, connection, true);

            this.txtHost.Text = supportHost ? connection.Host ?? string.Empty : string.Empty;
            this.lblConnectionName.Text = connection.Name;
            this.imgConnection.Pixbuf = (Gdk.Pixbuf)connection.GetLargeImage(this.Engine);

            // The empty default is kept when the host prompts for credentials, which leaves the
            // username, domain and password fields blank.
            CredentialInfo info = new CredentialInfo();

            try
            {
                // Extraction is skipped for hosts that prompt for credentials, so no prompt opens
                // while the summary is being filled.
                if (!ConnectionTypeManager.GetHostHasPromptForCredentials(this.Engine, connection))
                {
                    info = ConnectionManager.ExtractCredentials(this.Engine, connection, true, false.ToCredentialResolveMode(), false, null);
                }
            }
            catch (UserCancelConnectionException)
            {
                // A cancelled extraction leaves the credentials empty, so the fields below are
                // cleared and nothing from the previous entry stays shown.
                info = new CredentialInfo();
            }

            this.txtUsername.Text = supportUsername ? info.UserName ?? string.Empty : string.Empty;
            this.txtDomain.Text = supportDomain ? info.Domain ?? string.Empty : string.Empty;
            this.txtPassword.Password = supportPassword ? info.Password ?? string.Empty : string.Empty;

            // Changing button label

            switch (connection.ConnectionType)
            {
                case ConnectionType.Macro:
                {
                    this.butOpen.Image = new Image(ImageResources.GetSvgSmallImage(SvgNames.ExecuteMacro, ImagePaletteType.DefaultColor));
                    this.butOpen.Label = UIResources.lblExecute;
                    break;
                }
                case ConnectionType.MacroToAutofill:
                {
                    this.butOpen.Image = new Image(ImageResources.GetSvgSmallImage(SvgNames.ExecuteMacro, ImagePaletteType.DefaultColor));
                    this.butOpen.Label = UIResources.gbAutoFill;
                    break;
                }
                default:
                {
                    this.butOpen.Image = new Image(ImageResources.GetSvgSmallImage(SvgNames.Connect, ImagePaletteType.DefaultColor));
                    this.butOpen.Label = UIResources.lblOpen;
                    break;
                }
            }
        }

        private void OnCopyDomain(object sender, EventArgs args)
        {
            // The status tooltip is shown only when the copy reports success.
            if (ClipboardManager.Copy(this.Engine, this.txtDomain.Text))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, SvgNames.CopyDomain);
            }
        }

        private void OnCopyHost(object sender, EventArgs args)
        {
            if (ClipboardManager.Copy(this.Engine, this.txtHost.Text))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.HostWasCopiedInTheClipboard, SvgNames.CopyHost);
            }
        }

        private void OnCopyPassword(object sender, EventArgs args)
        {
            if (ClipboardManager.Copy(this.Engine, this.txtPassword.Password))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, SvgNames.CopyPassword);
            }
        }

        private void OnCopyUsername(object sender, EventArgs args)
        {
            if (ClipboardManager.Copy(this.Engine, this.txtUsername.Text))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, SvgNames.CopyUserName);
            }
        }

        private void OnEdit(object sender, EventArgs args)
        {
            // The connection list is refreshed and AfterButton raised only when the edit reports
            // success; a cancelled edit leaves this view as it is.
            if (ActionManager.EditConnection(this.Engine, new VirtualConnectionSource(this.Connection)))
            {
                ActionManager.RefreshConnections(this.Engine, false, false, true);
                this.AfterButton?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnOpen(object sender, EventArgs args)
        {
            // AfterButton is raised after every open request, whatever the outcome of
            // OpenConnection.
            ActionManager.OpenConnection(this.Engine, this.Connection, new OpenConnectionParameter(OpenConnectionMode.Normal));

            this.AfterButton?.Invoke(this, EventArgs.Empty);
        }
    }
}
