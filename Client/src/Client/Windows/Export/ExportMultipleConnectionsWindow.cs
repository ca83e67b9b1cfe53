/*
 * Modal dialog for exporting several connections in one format (CSV, HTML, XML or Excel). It lists
 * the connections in a checkable tree, lets the user change which are checked, and optionally
 * protects the export with a password. The constructor fills the list store with every row checked
 * and sets the initial control states. OnOk checks the password fields and responds Ok, then hides
 * the dialog without destroying it. The widgets, and with them the public properties
 * SelectedConnections, CreateZipFile, ResolveVariables and Password, can still be read after the
 * dialog closes.
 */
using Client.Enums;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using System.Collections.Generic;

namespace Client.Windows.Export
{
    public class ExportMultipleConnectionsWindow : BaseModalDialog
    {
        /// <summary>
        /// Store column layout, as filled by the constructor: 0 checked flag, 1 name, 2 type name,
        /// 3 host, 4 group, 5 the Connection object, 6 tag.
        /// </summary>
        private const int COLUMN_IS_SELECTED = 0;
        private const int COLUMN_VALUE = 5;

        #region UI ATTRIBUTES
        [UI] private readonly Image imgLogo;
        [UI] private readonly Label lblTitle;
        [UI] private readonly Entry txtPasswordQuality;
        [UI] private readonly CheckButton chkExportAsProtectedZip;
        [UI] private readonly CheckButton chkResolveVariables;
        [UI] private readonly Button butOk;
        [UI] private readonly TreeView tvConnections;
        [UI] private readonly ListStore storeConnection;
        [UI] private readonly PasswordStrength txtPasswordStrength;
        #endregion

        /// <summary>
        /// Built by hand in the constructor from raw builder objects, so Autoconnect does not fill
        /// them.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtConfirmPassword;
        private ConnectionExportType connectionExportType;

        #region CONSTRUCTORS
        public ExportMultipleConnectionsWindow(Connection[] connections, ConnectionExportType connectionExportType) : this(connections, connectionExportType, BuilderHelper.CreateBuilder(SourcePathHelper.GetCurrentSourceFilePath())) { }

        private ExportMultipleConnectionsWindow(Connection[] connections, ConnectionExportType connectionExportType, Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(ExportMultipleConnectionsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility")));
            this.txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility1")));
            // The strength meter follows the first password field only.
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;

            this.connectionExportType = connectionExportType;
            this.CustomTranslate();

            foreach (Connection connection in connections)
            {
                // Every row starts checked (true in column 0), so by default all passed
                // connections are exported.
                this.storeConnection.AppendValues(
                    true,
                    connection.Name,
                    connection.ConnectionTypeName(this.Engine),
                    connection.Host,
                    connection.Group,
                    connection,
                    connection.Tag);
            }

            // Handlers only fire on later changes, so the states are computed once here to match
            // the initial checkbox values and the export type.
            this.SetControlStates(this, EventArgs.Empty); // Required to set control's state upon open
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Walks the store in row order and keeps each row whose column 5 holds a Connection and
        /// whose column 0 is true. Returning false from the Foreach callback continues the walk;
        /// returning true would stop it. With rows A (checked), B (unchecked), C (checked), the
        /// result is [A, C]. With no rows, the result is an empty array.
        /// </summary>
        public Connection[] SelectedConnections
        {
            get
            {
                List<Connection> selectedConnections = new List<Connection>();

                this.storeConnection.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, COLUMN_VALUE) is Connection connection))
                    {
                        return false;
                    }

                    object obj = model.GetValue(iter, COLUMN_IS_SELECTED);

                    if (!(obj is bool) || !((bool)obj))
                    {
                        return false;
                    }

                    selectedConnections.Add(connection);
                    return false;
                });

                return selectedConnections.ToArray();
            }
        }

        public bool CreateZipFile => this.chkExportAsProtectedZip.Active;

        public bool ResolveVariables => this.chkResolveVariables.Active;

        public string Password
        {
            get => this.txtPassword.Password;
        }

        /// <summary>
        /// Every export type gets the same Export image; only the title text differs. Any other
        /// enum value leaves the builder's defaults in place.
        /// </summary>
        private void CustomTranslate()
        {
            switch (this.connectionExportType)
            {
                case ConnectionExportType.Csv:
                    this.imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Export, ImagePaletteType.Auto).ToPixbuf();
                    this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Csv;
                    break;
                case ConnectionExportType.Html:
                    this.imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Export, ImagePaletteType.Auto).ToPixbuf();
                    this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Html;
                    break;
                case ConnectionExportType.Xml:
                    this.imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Export, ImagePaletteType.Auto).ToPixbuf();
                    this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Xml;
                    break;
                case ConnectionExportType.Excel:
                    this.imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Export, ImagePaletteType.Auto).ToPixbuf();
                    this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Xlsx;
                    break;
            }
        }
        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// A password is required when a protected zip is requested, and always for HTML, even with
        /// the zip box unchecked. The checks run in order: password present, confirmation present,
        /// both equal. The first failure shows its message and returns, so the dialog stays open.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (this.chkExportAsProtectedZip.Active || this.connectionExportType == ConnectionExportType.Html)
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
            }

            // Hide rather than Destroy, so the widgets behind the public properties stay readable.
            Respond(ResponseType.Ok);
            Hide();
        }

        /// <summary>
        /// Flips the checked flag of the row whose path string the toggle event reports. An unknown
        /// path, or a cell that does not hold a bool, leaves the store unchanged.
        /// </summary>
        private void OnToggledSelected(object sender, ToggledArgs args)
        {
            if (!this.storeConnection.GetIterFromString(out TreeIter iter, args.Path))
            {
                return;
            }

            switch (this.storeConnection.GetValue(iter, COLUMN_IS_SELECTED))
            {
                case bool oldValue:
                    this.storeConnection.SetValue(iter, COLUMN_IS_SELECTED, !oldValue);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// With onlyDataEntry set, only DataEntry connections are changed and all other rows keep
        /// their current flag. For example, "unselect all data entries" unchecks only DataEntry
        /// rows and leaves other checked rows checked. Rows without a Connection in column 5 are
        /// skipped.
        /// </summary>
        private void SetAllConnectionsSelectedValue(bool isSelected, bool onlyDataEntry)
        {
            this.storeConnection.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COLUMN_VALUE) is Connection currentConnection))
                {
                    return false;
                }

                if (onlyDataEntry && currentConnection.ConnectionType != ConnectionType.DataEntry)
                {
                    return false;
                }

                // Column 0 here is the same column as COLUMN_IS_SELECTED.
                model.SetValue(iter, 0, isSelected);
                return false;
            });
        }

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

        private void SetControlStates(object sender, EventArgs args)
        {
            // HTML exports enable the password fields even when the zip box is unchecked, matching
            // the rule enforced in OnOk.
            bool zipSelected = this.chkExportAsProtectedZip.Active || this.connectionExportType == ConnectionExportType.Html;
            this.txtPassword.Sensitive = zipSelected;
            this.txtConfirmPassword.Sensitive = zipSelected;
            this.txtConfirmPassword.Sensitive = zipSelected;

            // The count is of highlighted rows in the tree view's selection, not of rows checked
            // in column 0. The password conditions here only gate the button, and OnOk repeats the
            // full password checks.
            this.butOk.Sensitive =
                this.tvConnections.Selection.CountSelectedRows() > 0 &&
                (!this.chkExportAsProtectedZip.Active ||
                (!string.IsNullOrEmpty(this.txtPassword.Password) ||
                !string.IsNullOrEmpty(this.txtConfirmPassword.Password) ||
                !this.txtPassword.Password.Equals(this.txtConfirmPassword.Password)));
        }

        #endregion
    }
}
