/*
 * Modal dialog that lets the user pick which connections to export, set an export password and
 * choose format options. The connections dictionary is the source of truth for selection: every
 * connection starts selected, LoadDataInControls copies the dictionary into storeConnection, and
 * each toggle or bulk action writes the new state to both the dictionary and the matching store
 * row. OnOk checks the password fields before answering Ok. After that, callers read
 * SelectedConnections, Password and the option properties.
 */
using Client.Helpers;
using Client.Managers;
using Client.Views.Controls;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Export
{
    public class ExportMultipleConnectionsWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indexes into storeConnection. They must match the order of values appended in
        /// LoadDataInControls, where column 5 holds the Connection object itself.
        /// </summary>
        private const int COLUMN_IS_SELECTED = 0;
        private const int COLUMN_VALUE = 5;

        #region Builder Widgets
        [Builder.Object] private readonly Image imgLogo;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Label lblForSecurityReasons;
        [Builder.Object] private readonly Entry txtPasswordQuality;
        [Builder.Object] private readonly CheckButton chkEncryptSensitiveDataUsingAES;
        [Builder.Object] private readonly CheckButton chkResolveVariables;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly TreeView tvConnections;
        [Builder.Object] private readonly ListStore storeConnection;
        #endregion

        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtConfirmPassword;
        /// <summary>
        /// Selection state per connection, keyed by the Connection instance that is read back from
        /// column 5 of the store.
        /// </summary>
        private readonly Dictionary<Connection, bool> connections = new Dictionary<Connection, bool>();
        private ConnectionExportType connectionExportType;

        public ExportMultipleConnectionsWindow(Connection[] connections, ConnectionExportType connectionExportType) : this(connections, connectionExportType, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run before any Builder.Object field is used, since those fields stay
        /// null until bound. CustomTranslate and LoadDataInControls come last because they need
        /// those widgets.
        /// </summary>
        private ExportMultipleConnectionsWindow(Connection[] connections, ConnectionExportType connectionExportType, Builder builder) : base(builder.GetRawOwnedObject("ExportMultipleConnectionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility")));
            this.txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility1")));
            // Binds the strength display to txtPassword; the instance is held only in this local.
            var passwordStrenght = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);

            this.connectionExportType = connectionExportType;
            // The AES option only applies to Html exports, so the checkbox is hidden for every
            // other format.
            this.chkEncryptSensitiveDataUsingAES.Visible = this.connectionExportType == ConnectionExportType.Html;

            // Every passed connection starts selected. Dictionary.Add throws if the same
            // connection appears twice in the array.
            foreach (var c in connections)
            {
                this.connections.Add(c, true);
            }

            this.CustomTranslate();
            this.LoadDataInControls();
        }

        #region Properties

        /// <summary>
        /// Built on each read from the dictionary, returning only entries whose flag is true. With
        /// nothing selected it returns an empty array.
        /// </summary>
        public Connection[] SelectedConnections
        {
            get 
            {
                var selectedConnections = new List<Connection>();
                foreach (var conDic in this.connections)
                {
                    var connection = conDic.Key;
                    var isSelected = conDic.Value;
                    if (isSelected)
                    {
                        selectedConnections.Add(connection);
                    }
                }

                return selectedConnections.ToArray();
            
            }
        }
        /// <summary>
        /// True exactly when the AES checkbox is cleared.
        /// </summary>
        public bool HTMLCreateZipFile => !this.chkEncryptSensitiveDataUsingAES.Active;
        public bool ResolveVariables => this.chkResolveVariables.Active;
        public string Password => this.txtPassword.Password;

        #endregion
        #region Private Methods

        /// <summary>
        /// Sets the logo, title and security note for the export format. For Html the note depends
        /// on whether the AES checkbox is checked at the time of the call, while the other listed
        /// formats use the zip note. A format not listed leaves the builder defaults in place.
        /// </summary>
        private void CustomTranslate()
        {
            switch (this.connectionExportType)
            {
                case ConnectionExportType.Csv:
                    {
                        this.imgLogo.Pixbuf = ImageResources.RibbonExportLarge.ToPixbuf();
                        this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Csv;
                        this.lblForSecurityReasons.Text = UIResources.lblForSecurityReasons_Zip;
                        break;
                    }

                case ConnectionExportType.Html:
                    {
                        this.imgLogo.Pixbuf = ImageResources.RibbonExportLarge;
                        this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Html;
                        this.lblForSecurityReasons.Text = this.chkEncryptSensitiveDataUsingAES.Active ? UIResources.lblForSecurityReasons_Html : UIResources.lblForSecurityReasons_Zip;
                        break;
                    }
                case ConnectionExportType.Xml:
                    {
                        this.imgLogo.Pixbuf = ImageResources.RibbonExportLarge;
                        this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Xml;
                        this.lblForSecurityReasons.Text = UIResources.lblForSecurityReasons_Zip;
                        break;
                    }
                case ConnectionExportType.Xlsx:
                    {
                        this.imgLogo.Pixbuf = ImageResources.RibbonExportLarge;
                        this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Xlsx;
                        this.lblForSecurityReasons.Text = UIResources.lblForSecurityReasons_Zip;
                        break;
                    }
            }
        }

        private void LoadDataInControls()
        {
            foreach (var conDic in this.connections)
            {
                var connection = conDic.Key;
                var isSelected = conDic.Value;
                // The value order defines the columns: 0 selected flag, 1 name, 2 type name, 3
                // host, 4 group, 5 the Connection, 6 tag.
                this.storeConnection.AppendValues(isSelected, connection.Name, connection.ConnectionTypeName, connection.Host, connection.Group, connection, connection.Tag);
            }
        }

        /// <summary>
        /// Checks run in order: empty password, empty confirmation, then mismatch. The first
        /// failure shows its message and returns, leaving the dialog open for correction. Only when
        /// all three pass does it respond Ok and hide.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return;
            }

            if (string.IsNullOrEmpty(this.txtConfirmPassword.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.TheConfirmPasswordIsRequired);
                return;
            }

            if (this.txtPassword.Password != this.txtConfirmPassword.Password)
            {
                UIManager.ShowErrorMessage(MsgResources.YourPasswordsDonTMatch);
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion

        #region Builder Signals
        #region Selection

        private void OnToggledSelected(object sender, ToggledArgs args)
        {
            // The path arrives as a string from the toggle renderer; a path that matches no row is
            // ignored.
            if (!this.storeConnection.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            bool isSelected;
            Connection con;

            var value = this.storeConnection.GetValue(iter, COLUMN_IS_SELECTED);
            // A non-bool value in the flag column leaves both the store and the dictionary
            // untouched.
            if (value is bool b)
            {
                isSelected = b;
            }
            else
            {
                return;
            }

            con = (Connection)this.storeConnection.GetValue(iter, COLUMN_VALUE);

            // Flips the stored flag, e.g. true becomes false, then writes the dictionary value
            // back to the row so the checkbox and SelectedConnections agree.
            this.connections[con] = !isSelected;

            this.storeConnection.SetValue(iter, COLUMN_IS_SELECTED, this.connections[con]);
        }

        /// <summary>
        /// Walks every store row. With onlyDataEntry set, rows whose connection is not DataEntry
        /// keep their current flag. The callback returns false each time because returning true
        /// would stop the Foreach walk early.
        /// </summary>
        private void SetAllConnectionsSelectedValue(bool isSelected, bool onlyDataEntry)
        {
            this.storeConnection.Foreach((model, path, iter) =>
            {
                var con = (Connection)this.storeConnection.GetValue(iter, COLUMN_VALUE);

                if (onlyDataEntry && con.ConnectionType != ConnectionType.DataEntry)
                {
                    return false;
                }

                this.connections[con] = isSelected;

                this.storeConnection.SetValue(iter, COLUMN_IS_SELECTED, this.connections[con]);

                return false;
            });
        }
        #endregion

        #region Select Toolbar

        /// <summary>
        /// These toolbar handlers map onto SetAllConnectionsSelectedValue: the DataEntry pair
        /// touches only DataEntry rows, and the other pair touches all rows.
        /// </summary>
        private void OnSelectAllDataEntries(object sender, EventArgs args)
        {
            this.SetAllConnectionsSelectedValue(true, true);
        }

        private void OnUnSelectAllDataEntries(object sender, EventArgs args)
        {
            this.SetAllConnectionsSelectedValue(false, true);
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            this.SetAllConnectionsSelectedValue(true, false);
        }

        private void OnUnSelectAll(object sender, EventArgs args)
        {
            this.SetAllConnectionsSelectedValue(false, false);
        }
        #endregion
        #endregion
    }
}
