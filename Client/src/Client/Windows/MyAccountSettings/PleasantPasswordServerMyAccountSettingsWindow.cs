/*
 * Edits the Pleasant Password Server URL, port, user name and password, either in the user
 * settings when no connection is given or on behalf of a CredentialsConnection. The constructor
 * loads the host pair and the account pair each from the user settings or from the connection,
 * according to the connection's two UseMyAccountSettings flags, and disables a group whose values
 * come from the connection. OnValueChange gates the OK button, and OnOk writes only to the user
 * settings, then saves them.
 */
using Builder = Gtk.Builder;
using Window = Gtk.Window;

using System;

using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.MyAccountSettings
{
    public class PleasantPasswordServerMyAccountSettingsWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Gtk.Entry txtServiceUrl;
        [Builder.Object] private readonly Gtk.SpinButton spinPort;
        [Builder.Object] private readonly Gtk.Entry txtUsername;

        /// <summary>
        /// Lacks the Builder.Object mark, so Autoconnect skips it and the constructor wraps the raw
        /// entry and the visibility button by hand.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [Builder.Object] private readonly Gtk.Button butClear;
        [Builder.Object] private readonly Gtk.Button butOk;

        [Builder.Object] private readonly Gtk.SizeGroup sgHost;
        [Builder.Object] private readonly Gtk.SizeGroup sgAccount;


        /// <summary>
        ///     Reference to the connection. If null, this window modifies the user settings. If not null, this window modifies
        ///     the connection executing credentials
        /// </summary>
        private readonly CredentialsConnection connection;

        public PleasantPasswordServerMyAccountSettingsWindow(CredentialsConnection connection) : this(connection, BuilderHelper.CreateBuilder())
        { }

        private PleasantPasswordServerMyAccountSettingsWindow(CredentialsConnection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Must run first: the builder-bound fields are null until Autoconnect sets them.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            var btnPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));

            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Gtk.Button);

            this.butClear.Sensitive = connection == null;

            // With no connection the '?? true' keeps the group editable; with one, it is editable
            // only when the connection follows the account settings for the host, the only case in
            // which OnOk stores it.
            this.sgHost.Widgets.ForEach(widget => { widget.Sensitive = connection?.UseMyAccountSettingsForHost ?? true; });

            if (connection?.UseMyAccountSettingsForHost ?? true)
            {
                this.txtServiceUrl.Text = DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                // The decimal port is cut to an int for the spin button, e.g. 10001.9m shows as
                // 10001.
                this.spinPort.Value = (double)(int)DataSourceService.UserSettings.PleasantPasswordServerPort;
            }
            else
            {
                this.txtServiceUrl.Text = connection.PleasantPasswordServerWebUrl;
                this.spinPort.Value = (double)(int)connection.PleasantPasswordServerPort;
            }

            this.sgAccount.Widgets.ForEach(widget => { widget.Sensitive = connection?.UseMyAccountSettings ?? true; });

            if (connection?.UseMyAccountSettings ?? true)
            {
                this.txtUsername.Text = DataSourceService.UserSettings.PleasantPasswordServerUserName;
                this.txtPassword.Password = DataSourceService.UserSettings.PleasantPasswordServerPassword;
            }
            else
            {
                this.txtUsername.Text = connection.PleasantPasswordServerUserName;
                this.txtPassword.Password = connection.PleasantPasswordServerPassword;
            }
        }

        /// <summary>
        /// Checks only that a URL is typed, then lets PleasantPasswordServerReader derive the
        /// address from a temporary connection holding the typed URL and port; no browser opens if
        /// it yields no URI.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtServiceUrl.Text))
            {
                UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
                return;
            }

            var connection = new CredentialsConnection()
            {
                PleasantPasswordServerWebUrl = this.txtServiceUrl.Text,
                PleasantPasswordServerPort = (decimal)this.spinPort.Value
            };

            using (var reader = new PleasantPasswordServerReader(connection))
            {
                if (reader.Uri == null || string.IsNullOrEmpty(reader.Uri.ToString()))
                {
                    return;
                }

                WebBrowserService.OpenBrowser(reader.Uri.ToString());
            }
        }

        private void OnClear(object sender, EventArgs args)
        {
            this.txtServiceUrl.Text = string.Empty;
            this.spinPort.Value = 10001;
            this.txtUsername.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
        }

        /// <summary>
        /// Nothing is written to the connection: each group is copied into the user settings only
        /// when the dialog edits them or the connection follows them for that group, and the
        /// settings are saved only if at least one group was copied.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (this.connection == null || this.connection.UseMyAccountSettingsForHost)
            {
                DataSourceService.UserSettings.PleasantPasswordServerWebUrl = this.txtServiceUrl.Text;
                DataSourceService.UserSettings.PleasantPasswordServerPort = (decimal)this.spinPort.Value;
            }

            if (this.connection == null || this.connection.UseMyAccountSettings)
            {
                DataSourceService.UserSettings.PleasantPasswordServerUserName = this.txtUsername.Text;
                DataSourceService.UserSettings.PleasantPasswordServerPassword = this.txtPassword.Password;
            }

            if (this.connection == null || this.connection.UseMyAccountSettings || this.connection.UseMyAccountSettingsForHost)
            {
                DataSourceService.SaveUserSettings();
            }
        }

        /// <summary>
        /// OK is enabled when URL, user name and password are all filled, or, for the user settings
        /// only, when the URL is filled or user name and password are both empty or both filled.
        /// E.g. with no connection, user 'a', empty password and empty URL: the first test fails on
        /// the password, the second gives false == true and an empty URL, so OK stays disabled.
        /// </summary>
        private void OnValueChange(object sender, EventArgs args)
        {
            this.butOk.Sensitive = (!string.IsNullOrEmpty(this.txtUsername.Text) && !string.IsNullOrEmpty(this.txtPassword.Password) && !string.IsNullOrEmpty(this.txtServiceUrl.Text)) ||
                                   (this.connection == null && (string.IsNullOrEmpty(this.txtUsername.Text) == string.IsNullOrEmpty(this.txtPassword.Password) || !string.IsNullOrEmpty(this.txtServiceUrl.Text)));
        }
    }
}
