/*
 * Edits the template-specific settings of a connection: folder, description, expiration, usage and
 * availability options, view permission and mandatory properties. The constructor adds a
 * view-permission panel, loads the connection's values into the Builder-bound widgets, then calls
 * SetControlStates, which shows or hides sections by edit mode, session type, template-group
 * status and the selected expiration mode. SaveInConnection writes the widgets back into a
 * connection's Template and stops early for template groups. Mandatory properties are kept as tree
 * view rows and are added, edited or removed through MandatoryPropertySettingsWindow and a
 * confirmation prompt. OptionChanged reacts to an ExpirationDate option, while OnConfigureDate
 * sends a GoToPage signal through OptionChangeManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Interfaces;


namespace Client.Views.Connections
{
    public class ConnectionTemplateSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        private readonly Connection connection;

        private const Int32 COMBOBOX_COLUMN_NAME = 0;
        /// <summary>
        /// Index of the combo model column holding the enum value that CurrentTemplatePortSource
        /// casts back to TemplatePortSource.
        /// </summary>
        private const Int32 COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly Frame frameTemplateSettings;
        [Builder.Object]
        private readonly Label lblTemplateFolder;
        [Builder.Object]
        private readonly ComboBox cbTemplateFolder;
        [Builder.Object]
        private readonly TextView txtDescription;
        [Builder.Object]
        private readonly ListStore storeTemplateFolder;
        [Builder.Object]
        private readonly Label lblExpirationMode;
        [Builder.Object]
        private readonly ComboBox cbExpirationMode;
        [Builder.Object]
        private readonly Button butConfigureDate;
        [Builder.Object]
        private readonly SpinButton sbMonths;
        [Builder.Object]
        private readonly SpinButton sbDays;
        [Builder.Object]
        private readonly Label lblDays;
        [Builder.Object]
        private readonly Label lblMonths;
        [Builder.Object]
        private readonly Frame frameUsage;
        [Builder.Object]
        private readonly Label lblPortUsage;
        [Builder.Object]
        private readonly CheckButton chkKeepTemplateName;
        [Builder.Object]
        private readonly CheckButton chkKeepTemplateHostOnQuickConnect;
        [Builder.Object]
        private readonly ComboBox cbTemplatePortSource;
        [Builder.Object]
        private readonly Frame frameAvailability;
        [Builder.Object]
        private readonly CheckButton chkUseInAddEntry;
        [Builder.Object]
        private readonly CheckButton chkUseInSessionTools;
        [Builder.Object]
        private readonly CheckButton chkUseInHostEntry;
        [Builder.Object]
        private readonly CheckButton chkUseInQuickConnect;
        [Builder.Object]
        private readonly Frame framePermissions;
        [Builder.Object]
        private readonly Box boxPermissions;
        [Builder.Object]
        private readonly Frame frameMandatoryProperties;
        [Builder.Object]
        private readonly TreeView tvMandatoryProperties;
        [Builder.Object]
        private readonly Button butRemoveMandatoryProperties;
        [Builder.Object]
        private readonly Button butAddMandatoryProperties;
        [Builder.Object]
        private readonly Button butEditMandatoryProperties;

        /// <summary>
        /// The only permission panel here, created for the View right; it is placed in
        /// boxPermissions before LoadSettings runs, because LoadSettings fills it from the
        /// connection.
        /// </summary>
        private readonly TemplatePermissionEditorView viewPermissionPanel = null;
        /// <summary>
        /// Editors that SaveInConnection validates before writing anything; LoadSettings adds the
        /// view panel to this list.
        /// </summary>
        private readonly List<TemplatePermissionEditorView> permissionEditors = new List<TemplatePermissionEditorView>();
        /// <summary>
        /// True for session-type connections; LoadSettings sets it, and SetControlStates uses it to
        /// decide whether the quick-connect, session-tool and host-entry checkboxes are shown.
        /// </summary>
        private bool isSession = false;

        /// <summary>
        /// When true, SetControlStates hides the expiration, usage, mandatory-property and
        /// per-session checkboxes, and SaveInConnection returns right after saving permissions.
        /// </summary>
        public bool IsTemplateGroup { get; set; }
        public String TemplateGroupName { get; set; }

        public ConnectionTemplateSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, CallerFilePath())
        {
            this.connection = connection;

            this.viewPermissionPanel = new TemplatePermissionEditorView(SecurityRoleRight.View);
            this.boxPermissions.Add(this.viewPermissionPanel);

            // LoadSettings must run first, because SetControlStates reads isSession and the
            // expiration mode that LoadSettings selects.
            LoadSettings();
            SetControlStates();
        }

        private TemplatePortSource CurrentTemplatePortSource
        {
            get
            {
                // With no active row, the port source falls back to NotOverridable.
                if (this.cbTemplatePortSource.GetActiveIter(out TreeIter iter))
                {
                    return (TemplatePortSource)cbTemplatePortSource.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                return TemplatePortSource.NotOverridable;
            }
        }


        private MandatoryPropertyEntity SelectedMandatoryProperty => tvMandatoryProperties.GetSelectedValue<MandatoryPropertyEntity>();
        


        public void OptionChanged(string optionName, object option)
        {
            // Only the ExpirationDate option is handled: a DateTime is shown as a short date on
            // the date button, and any other value, null included, resets the label to not
            // configured.
            if (optionName == "ExpirationDate")
            {
                DateTime expirationDate;
                if (option is DateTime d)
                {
                    expirationDate = d;
                }
                else
                {
                    this.butConfigureDate.Label = UIResources.lblNotConfigured;
                    return;
                }

                this.butConfigureDate.Label = expirationDate.ToShortDateString();
            }
        }

        public void SetControlStates()
        {

            this.lblTemplateFolder.Visible = this.ConnectionEditMode != ConnectionEditMode.Batch;
            this.cbTemplateFolder.Visible = this.ConnectionEditMode != ConnectionEditMode.Batch;

            this.chkUseInQuickConnect.Visible = this.isSession && !this.IsTemplateGroup;
            this.chkUseInSessionTools.Visible = this.isSession && !this.IsTemplateGroup;
            this.chkUseInHostEntry.Visible = this.isSession && !this.IsTemplateGroup;

            // Metasploit templates always keep the template name; the box is forced on and locked,
            // so SaveInConnection stores true unless a template group is being edited.
            if (this.Connection.ConnectionType == ConnectionType.Metasploit)
            {
                this.chkKeepTemplateName.Active = true;
                this.chkKeepTemplateName.Sensitive = false;
            }

            // The template settings frame is hidden in Template mode, while the folder controls
            // above are hidden only in Batch mode.
            this.frameTemplateSettings.Visible = this.ConnectionEditMode != ConnectionEditMode.Template;
            this.cbExpirationMode.Visible = this.lblExpirationMode.Visible = !this.IsTemplateGroup;
            // The date button shows only in Immortal mode, while the day and month fields show in
            // every other mode. For template groups, all of them are hidden.
            this.butConfigureDate.Visible =
                !IsTemplateGroup &&
                cbExpirationMode.GetSelectedValue<TemplateExpirationMode>() ==
                TemplateExpirationMode.Immortal;

            this.lblDays.Visible = this.sbDays.Visible =
                this.sbMonths.Visible = this.lblMonths.Visible =
                    cbExpirationMode.GetSelectedValue<TemplateExpirationMode>() != TemplateExpirationMode.Immortal && !IsTemplateGroup;

            this.frameUsage.Visible = this.ConnectionEditMode != ConnectionEditMode.Batch && !this.IsTemplateGroup;
            this.chkKeepTemplateHostOnQuickConnect.Visible = this.ConnectionEditMode != ConnectionEditMode.Template;
            this.frameAvailability.Visible = this.ConnectionEditMode != ConnectionEditMode.Template && this.ConnectionEditMode != ConnectionEditMode.Batch;
            // Permissions appear only when the data source supports them, the template is not
            // local, and the mode is neither Template nor Batch.
            this.framePermissions.Visible = this.Engine.DataSource.SupportTemplatePermissions && 
                                            !this.Connection.LocalTemplate && this.ConnectionEditMode != ConnectionEditMode.Template && 
                                            this.ConnectionEditMode != ConnectionEditMode.Batch;
            this.frameMandatoryProperties.Visible = !(this.ConnectionEditMode is ConnectionEditMode.Batch or ConnectionEditMode.Template) && !this.IsTemplateGroup;
            this.lblPortUsage.Visible = this.ConnectionEditMode != ConnectionEditMode.Template;
            this.cbTemplatePortSource.Visible = this.ConnectionEditMode != ConnectionEditMode.Template;
        }

        public override Boolean SaveInConnection(Connection connectionToSave)
        {
            // Validation runs first, so a failing permission editor returns false and leaves
            // connectionToSave untouched.
            if (permissionEditors.Any(frePermissionEditor => !frePermissionEditor.CanSaveFromControls())) { return false; }

            connectionToSave.Template.UseInAdd = this.chkUseInAddEntry.Active;
            connectionToSave.Template.Folder = this.cbTemplateFolder.Entry.Text;
            connectionToSave.Template.Description = this.txtDescription.Buffer.Text;
            connectionToSave.Template.ExpirationMode = cbExpirationMode.GetSelectedValue<TemplateExpirationMode>();

            // Only ExpiresInPeriod keeps the spin values; any other mode stores 0 days and 0
            // months. For example, switching from a 2-month period to Immortal saves 0 and 0.
            if (connectionToSave.Template.ExpirationMode == TemplateExpirationMode.ExpiresInPeriod)
            {
                connectionToSave.Template.ExpirationDays = this.sbDays.ValueAsInt;
                connectionToSave.Template.ExpirationMonths = this.sbMonths.ValueAsInt;
            }
            else
            {
                connectionToSave.Template.ExpirationDays = 0;
                connectionToSave.Template.ExpirationMonths = 0;
            }

            // Permissions are saved for template groups too, because this happens before the early
            // return below.
            viewPermissionPanel.SavePermissionFromControls(connectionToSave);

            // Template groups skip mandatory properties, usage flags, name and host keeping, and
            // port source, so those values in connectionToSave stay as they were.
            if (this.IsTemplateGroup) { return true; }

            // The array is rebuilt from the current tree rows, so every add, edit and removal
            // takes effect only here.
            connectionToSave.Template.MandatoryProperties = this.tvMandatoryProperties.GetValues<MandatoryPropertyEntity>().ToArray();
            connectionToSave.Template.UseInSessionTool = this.chkUseInSessionTools.Active;
            connectionToSave.Template.UseInHostEntry = this.chkUseInHostEntry.Active;
            connectionToSave.Template.UseInQuickConnect = this.chkUseInQuickConnect.Active;

            connectionToSave.Template.KeepTemplateHostOnQuickConnect = this.chkKeepTemplateHostOnQuickConnect.Active;
            connectionToSave.Template.KeepTemplateNameOnUse = this.chkKeepTemplateName.Active;
            connectionToSave.Template.PortSource = cbTemplatePortSource.GetSelectedValue<TemplatePortSource>();

            return true;
        }

        /// <summary>
        /// Rebuilds the folder list from TemplateManager.TemplateFolders, skipping empty names and
        /// names already in the store; for example, ["A", "", "A", "B"] yields A and B.
        /// </summary>
        private void FillTemplateFolders()
        {
            this.storeTemplateFolder.Clear();
            List<String> folderList = TemplateManager.TemplateFolders.ToList();
            foreach (String folder in folderList)
            {
                if (String.IsNullOrEmpty(folder))
                    continue;

                if (IsFolderDuplicated(folder))
                    continue;

                this.storeTemplateFolder.AppendValues(folder);
            }
        }

        /// <summary>
        /// Scans column 0 of the store for an exact, case-sensitive match; returning true from the
        /// Foreach callback stops the walk at the first hit.
        /// </summary>
        private Boolean IsFolderDuplicated(String folder)
        {
            Boolean found = false;

            this.storeTemplateFolder.Foreach((model, path, iter) =>
            {
                // Rows whose column 0 is not a string are passed over, and the walk continues.
                if (model.GetValue(iter, 0) is not String modelText)
                    return false;

                if (modelText == folder)
                {
                    found = true;
                    return true;
                }

                return false;
            });

            return found;
        }

        private void LoadSettings()
        {
            FillTemplateFolders();

            this.isSession = ConnectionDefinitionManager.IsSessionType(this.Connection, false);

            this.chkUseInAddEntry.Active = this.Connection.Template.UseInAdd;
            this.chkUseInQuickConnect.Active = this.Connection.Template.UseInQuickConnect;
            this.chkUseInSessionTools.Active = this.Connection.Template.UseInSessionTool;
            this.chkUseInHostEntry.Active = this.Connection.Template.UseInHostEntry;

            this.chkKeepTemplateHostOnQuickConnect.Active = this.Connection.Template.KeepTemplateHostOnQuickConnect;
            this.chkKeepTemplateName.Active = this.Connection.Template.KeepTemplateNameOnUse;
            // Each combo is filled with localized enum entries, and the predicate marks the entry
            // equal to the stored template value.
            this.cbTemplatePortSource.PopulateLocalized<TemplatePortSource>(value => value == this.Connection.Template.PortSource);
            this.cbExpirationMode.PopulateLocalized<TemplateExpirationMode>(mode => mode == this.Connection.Template.ExpirationMode);
            // If expiration mode is immortal, force day and month usage to zero. cache could have old values from previous use of the window.
            this.sbDays.Value = this.cbExpirationMode.GetSelectedValue<TemplateExpirationMode>() == TemplateExpirationMode.Immortal ? 0 : this.Connection.Template.ExpirationDays;
            this.sbMonths.Value = this.cbExpirationMode.GetSelectedValue<TemplateExpirationMode>() == TemplateExpirationMode.Immortal ? 0 : this.Connection.Template.ExpirationMonths;
            this.cbTemplateFolder.Entry.Text = this.Connection.Template.Folder;
            this.txtDescription.Buffer.Text = this.Connection.Template.Description;

            // The view panel is filled from the connection and registered so SaveInConnection
            // validates it.
            viewPermissionPanel.LoadPermissionInControls(Connection);
            this.permissionEditors.Add(this.viewPermissionPanel);
            
            foreach (MandatoryPropertyEntity property in Connection.Template.MandatoryProperties)
            {
                // Each row holds the name and the minimum and maximum lengths for display, with
                // the entity itself as the last value.
                this.tvMandatoryProperties.AppendValues(property.PropertyName, property.MinimumLength, property.MaximumLength, property);
            }
        }

        /// <summary>
        /// The optional parameters let this method serve as an event handler or be called directly.
        /// The dialog receives the current properties and no entity to edit, and the row is
        /// appended only when it returns Ok.
        /// </summary>
        private void AddMandatoryProperty(Object sender = null, EventArgs args = null)
        {
            using MandatoryPropertySettingsWindow view = new MandatoryPropertySettingsWindow(tvMandatoryProperties.GetValues<MandatoryPropertyEntity>().ToArray(), Connection.ConnectionType, null);
            if (view.Run() != (Int32)ResponseType.Ok)
                return;

            MandatoryPropertyEntity property = view.MandatoryPropertyEntity;
            this.tvMandatoryProperties.AppendValues(property.PropertyName, property.MinimumLength, property.MaximumLength, property);
        }

        private void EditMandatoryProperty(Object sender, EventArgs args)
        {
            if (this.SelectedMandatoryProperty is null)
                return;

            using MandatoryPropertySettingsWindow view = new MandatoryPropertySettingsWindow(tvMandatoryProperties.GetValues<MandatoryPropertyEntity>().ToArray(), Connection.ConnectionType, this.SelectedMandatoryProperty);
            if (view.Run() != (Int32)ResponseType.Ok)
                return;

            // The row is found by matching the Property of the current selection, and its entity
            // is updated in place. This keeps the stored object and the displayed columns in step;
            // if no row matches, nothing changes.
            MandatoryPropertyEntity property = this.tvMandatoryProperties.Model.FirstOrDefault<MandatoryPropertyEntity>(p => p.Property == this.SelectedMandatoryProperty.Property);

            if (property is null)
                return;

            property.Property = view.MandatoryPropertyEntity.Property;
            property.MinimumLength = view.MandatoryPropertyEntity.MinimumLength;
            property.MaximumLength = view.MandatoryPropertyEntity.MaximumLength;

            tvMandatoryProperties.UpdateSelectedRow(property.PropertyName, property.MinimumLength, property.MaximumLength, property);
            SetControlStates();
        }

        private void RemoveMandatoryProperty(Object sender, EventArgs args)
        {
            if (this.SelectedMandatoryProperty is null)
                return;

            // The localized enum text names the property in the confirmation question, and
            // declining leaves the row in place.
            String propertyName = LocalizationManager.GetEnumText(this.SelectedMandatoryProperty.Property);

            if (!UIManager.ShowYesNoQuestionMessage(String.Format(MsgResources.AreYouSureYouWantToRemoveThePropertyX, propertyName)))
                return;

            tvMandatoryProperties.RemoveSelected();
            this.SetControlStates();
        }


        /// <summary>
        /// Re-runs SetControlStates so the date button or the day and month fields follow the new
        /// mode.
        /// </summary>
        private void OnExpirationModeChanged(Object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Sends a GoToPage signal carrying the description label text to OptionChangeManager
        /// listeners.
        /// </summary>
        private void OnConfigureDate(Object sender, EventArgs args)
        {
            OptionChangeManager.SignalChanges(this, "GoToPage", UIResources.lblDescription);
        }
    }
}
