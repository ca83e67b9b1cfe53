/*
 * Edits the template part of a connection through a set of GTK widgets. The constructor creates
 * the permission panel, then runs LoadSettings, which copies Connection.Template into the widgets.
 * It then runs SetControlStates, which shows or hides groups of controls depending on the edit
 * mode, IsTemplateGroup, the session type and the chosen expiration mode. SaveInConnection first
 * asks every registered permission editor whether it can save, then writes the widget values back
 * into the target's Template. Mandatory properties live as rows in tvMandatoryProperties, with the
 * entity stored alongside its name and length columns. Expiration-date changes arrive through
 * OptionChanged, which only updates the date button's label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Configuration;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Windows.Utils;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections
{
    public class ConnectionTemplateSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [UI] private readonly Frame frameTemplateSettings;
        [UI] private readonly Label lblTemplateFolder;
        [UI] private readonly ComboBox cbTemplateFolder;
        [UI] private readonly TextView txtDescription;
        [UI] private readonly ListStore storeTemplateFolder;
        [UI] private readonly Label lblExpirationMode;
        [UI] private readonly ComboBox cbExpirationMode;
        [UI] private readonly Button butConfigureDate;
        [UI] private readonly SpinButton sbMonths;
        [UI] private readonly SpinButton sbDays;
        [UI] private readonly Label lblDays;
        [UI] private readonly Label lblMonths;
        [UI] private readonly Frame frameUsage;
        [UI] private readonly Label lblPortUsage;
        [UI] private readonly CheckButton chkKeepTemplateName;
        [UI] private readonly CheckButton chkKeepTemplateHostOnQuickConnect;
        [UI] private readonly ComboBox cbTemplatePortSource;
        [UI] private readonly Frame frameAvailability;
        [UI] private readonly CheckButton chkUseInAddEntry;
        [UI] private readonly CheckButton chkUseInSessionTools;
        [UI] private readonly CheckButton chkUseInHostEntry;
        [UI] private readonly CheckButton chkUseInQuickConnect;
        [UI] private readonly Frame framePermissions;
        [UI] private readonly Box boxPermissions;
        [UI] private readonly Frame frameMandatoryProperties;
        [UI] private readonly TreeView tvMandatoryProperties;
        [UI] private readonly Button butRemoveMandatoryProperties;
        [UI] private readonly Button butAddMandatoryProperties;
        [UI] private readonly Button butEditMandatoryProperties;

        public bool IsTemplateGroup { get; set; }

        public string TemplateGroupName { get; set; }

        /// <summary>
        /// With no active item this falls back to DefaultForType; otherwise it returns the value
        /// from COMBOBOX_COLUMN_VALUE.
        /// </summary>
        private TemplatePortSource CurrentTemplatePortSource
        {
            get
            {
                if (!cbTemplatePortSource.GetActiveIter(out TreeIter iter))
                {
                    return TemplatePortSource.DefaultForType;
                }

                return (TemplatePortSource)cbTemplatePortSource.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
        }

        private MandatoryPropertyEntity SelectedMandatoryProperty
        {
            get
            {
                // Reads the selected row's entity using column index -1, the same index GetValues
                // uses elsewhere in this view to collect every entity.
                return tvMandatoryProperties.GetSelectedValue<MandatoryPropertyEntity>(-1);
            }
        }

        /// <summary>
        /// Receives the connection's permissions in LoadSettings and writes them back in
        /// SaveInConnection.
        /// </summary>
        private readonly TemplatePermissionEditorView viewPermissionPanel;

        /// <summary>
        /// Set in LoadSettings and read by SetControlStates to decide whether the session-only
        /// checkboxes are shown.
        /// </summary>
        private bool isSession = false;
        private readonly List<TemplatePermissionEditorView> permissionEditors = new();

        public ConnectionTemplateSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // The panel must exist before LoadSettings runs, because LoadSettings loads
            // permissions into it and registers it for validation.
            viewPermissionPanel = new TemplatePermissionEditorView();
            boxPermissions.Add(viewPermissionPanel);

            // SetControlStates runs after loading, so the WebRdp rule there overrides the loaded
            // keep-name flag.
            LoadSettings();
            SetControlStates();
        }

        public void OptionChanged(string optionName, object option)
        {
            // Only the "ExpirationDate" option is handled. A DateTime value shows its short date
            // on the button, and any other value, including null, shows the not-configured label.
            if (optionName == "ExpirationDate")
            {
                if (option is DateTime datetime)
                {
                    butConfigureDate.Label = datetime.ToShortDateString();
                }
                else
                {
                    butConfigureDate.Label = UIResources.lblNotConfigured;
                }
            }
        }

        #region EventHandling

        private void AddMandatoryProperty(object sender = null, EventArgs args = null)
        {
            using MandatoryPropertySettingsWindow frmMandatoryProperty = new MandatoryPropertySettingsWindow(tvMandatoryProperties.GetValues<MandatoryPropertyEntity>(-1), Connection.ConnectionType);
            if (frmMandatoryProperty.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            MandatoryPropertyEntity mandatoryPropertyEntity = frmMandatoryProperty.MandatoryPropertyEntity;
            tvMandatoryProperties.AppendValues(mandatoryPropertyEntity.PropertyName, mandatoryPropertyEntity.MinimumLength, mandatoryPropertyEntity.MaximumLength, mandatoryPropertyEntity);
        }

        private void EditMandatoryProperty(object sender, EventArgs args)
        {
            if (SelectedMandatoryProperty == null)
            {
                return;
            }

            using MandatoryPropertySettingsWindow frmMandatoryProperty = new MandatoryPropertySettingsWindow(tvMandatoryProperties.GetValues<MandatoryPropertyEntity>(-1), Connection.ConnectionType, SelectedMandatoryProperty);
            if (frmMandatoryProperty.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // Finds the row whose entity has the same Property as the selection and updates that
            // entity in place. UpdateSelectedRow then refreshes the displayed columns; if no row
            // matches, nothing changes.
            if (tvMandatoryProperties.Model.FirstOrDefault<MandatoryPropertyEntity>(p => p.Property == SelectedMandatoryProperty.Property) is MandatoryPropertyEntity item)
            {
                item.Property = frmMandatoryProperty.MandatoryPropertyEntity.Property;
                item.MinimumLength = frmMandatoryProperty.MandatoryPropertyEntity.MinimumLength;
                item.MaximumLength = frmMandatoryProperty.MandatoryPropertyEntity.MaximumLength;
                tvMandatoryProperties.UpdateSelectedRow(item.PropertyName, item.MinimumLength, item.MaximumLength, item);
                SetControlStates();
            }
        }

        private void RemoveMandatoryProperty(object sender, EventArgs args)
        {
            if (SelectedMandatoryProperty == null)
            {
                return;
            }

            string propertyName = LocalizationManager.GetEnumText(SelectedMandatoryProperty.Property);
            // The confirmation shows the localized enum text of the property, not the raw value.
            if (!UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.AreYouSureYouWantToRemoveThePropertyX, propertyName)))
            {
                return;
            }

            tvMandatoryProperties.RemoveSelected();
            SetControlStates();
        }

        #endregion

        public void SetControlStates()
        {
            // The folder chooser is hidden when editing an entry template.
            lblTemplateFolder.Visible = (ConnectionEditMode != ConnectionEditMode.EntryTemplate);
            cbTemplateFolder.Visible = (ConnectionEditMode != ConnectionEditMode.EntryTemplate);
            // These usage checkboxes apply only to session types and never to template groups.
            chkUseInQuickConnect.Visible = isSession && !IsTemplateGroup;
            chkUseInSessionTools.Visible = isSession && !IsTemplateGroup;
            chkUseInHostEntry.Visible = isSession && !IsTemplateGroup;
            // WebRdp templates always keep the template name: the box is forced on and made
            // insensitive.
            if (Connection.ConnectionType == ConnectionType.WebRdp)
            {
                chkKeepTemplateName.Active = true;
                chkKeepTemplateName.Sensitive = false;
            }

            frameTemplateSettings.Visible = (ConnectionEditMode != ConnectionEditMode.DynamicTemplate);
            cbExpirationMode.Visible = lblExpirationMode.Visible = !IsTemplateGroup;

            // Static expiration shows the date button, while any other mode shows the day and
            // month spinners. Both are hidden for template groups.
            butConfigureDate.Visible = !IsTemplateGroup && cbExpirationMode.GetSelectedValue<TemplateExpirationMode>(-1) == TemplateExpirationMode.Static;

            lblDays.Visible = sbDays.Visible = lblMonths.Visible = sbMonths.Visible = cbExpirationMode.GetSelectedValue<TemplateExpirationMode>(-1) != TemplateExpirationMode.Static && !IsTemplateGroup;
            frameUsage.Visible = ConnectionEditMode != ConnectionEditMode.EntryTemplate && !IsTemplateGroup;
            frameAvailability.Visible = ConnectionEditMode != ConnectionEditMode.DynamicTemplate && ConnectionEditMode != ConnectionEditMode.EntryTemplate;
            // Permissions need server support and a non-local template, and are not offered for
            // dynamic or entry templates.
            framePermissions.Visible = TemplateManager.IsPermissionSupported && !Connection.LocalTemplate && ConnectionEditMode != ConnectionEditMode.DynamicTemplate && ConnectionEditMode != ConnectionEditMode.EntryTemplate;
            frameMandatoryProperties.Visible = ConnectionEditMode != ConnectionEditMode.DynamicTemplate && ConnectionEditMode != ConnectionEditMode.EntryTemplate && !IsTemplateGroup;

            chkKeepTemplateHostOnQuickConnect.Visible = (ConnectionEditMode != ConnectionEditMode.DynamicTemplate);

            lblPortUsage.Visible = (ConnectionEditMode != ConnectionEditMode.DynamicTemplate);
            cbTemplatePortSource.Visible = (ConnectionEditMode != ConnectionEditMode.DynamicTemplate);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Validation happens before any field is written, so a failing editor returns false
            // and leaves connectionToSave untouched.
            if (permissionEditors.Any(frePermissionEditor => !frePermissionEditor.CanSaveFromControls()))
            {
                return false;
            }

            connectionToSave.Template.UseInAdd = chkUseInAddEntry.Active;
            connectionToSave.Template.Folder = cbTemplateFolder.Entry.Text;
            connectionToSave.Template.Description = txtDescription.Buffer.Text;
            connectionToSave.Template.ExpirationMode = cbExpirationMode.GetSelectedValue<TemplateExpirationMode>(-1);
            // Only Dynamic keeps the spinner values; every other mode stores zero. For example,
            // Static with 3 days in the spinner saves ExpirationDays as 0.
            if (connectionToSave.Template.ExpirationMode == TemplateExpirationMode.Dynamic)
            {
                connectionToSave.Template.ExpirationDays = sbDays.ValueAsInt;
                connectionToSave.Template.ExpirationMonths = sbMonths.ValueAsInt;
            }
            else
            {
                connectionToSave.Template.ExpirationDays = 0;
                connectionToSave.Template.ExpirationMonths = 0;
            }

            // Permissions are saved for template groups too, before the group early exit.
            viewPermissionPanel.SavePermissionFromControls(connectionToSave);

            // Template groups stop here, so mandatory properties, usage flags and port source are
            // left as they were on connectionToSave.
            if (IsTemplateGroup)
            {
                return true;
            }

            connectionToSave.Template.MandatoryProperties = tvMandatoryProperties.GetValues<MandatoryPropertyEntity>(-1);
            connectionToSave.Template.UseInSessionTool = chkUseInSessionTools.Active;
            connectionToSave.Template.UseInHostEntry = chkUseInHostEntry.Active;
            connectionToSave.Template.UseInQuickConnect = chkUseInQuickConnect.Active;
            connectionToSave.Template.KeepTemplateHostOnQuickConnect = chkKeepTemplateHostOnQuickConnect.Active;
            connectionToSave.Template.KeepTemplateNameOnUse = chkKeepTemplateName.Active;
            connectionToSave.Template.PortSource = cbTemplatePortSource.GetSelectedValue<TemplatePortSource>(-1);

            return true;
        }

        private void FillTemplateFolders()
        {
            // Skips null, empty and repeated names. For example, folders A, "", A, B fill the
            // combo with A and B.
            storeTemplateFolder.Clear();
            foreach (string folder in TemplateManager.TemplateFolders)
            {
                if (!string.IsNullOrEmpty(folder) && !IsFolderDuplicated(folder))
                {
                    storeTemplateFolder.AppendValues(folder);
                }
            }
        }

        private bool IsFolderDuplicated(string folder)
        {
            bool found = false;
            // Returning true stops Foreach at the first match; rows whose name column is not a
            // string are skipped.
            storeTemplateFolder.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COMBOBOX_COLUMN_NAME) is string comboboxColumnValues))
                {
                    return false;
                }

                if (comboboxColumnValues == folder)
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
            // Must be computed before SetControlStates reads isSession in the constructor.
            isSession = ConnectionDefinitionManager.IsSessionType(Connection, false);

            chkUseInAddEntry.Active = Connection.Template.UseInAdd;
            chkUseInQuickConnect.Active = Connection.Template.UseInQuickConnect;
            chkUseInSessionTools.Active = Connection.Template.UseInSessionTool;
            chkUseInHostEntry.Active = Connection.Template.UseInHostEntry;
            chkKeepTemplateHostOnQuickConnect.Active = Connection.Template.KeepTemplateHostOnQuickConnect;
            chkKeepTemplateName.Active = Connection.Template.KeepTemplateNameOnUse;

            // Each combo is populated with a predicate that matches the value stored on the
            // template.
            cbTemplatePortSource.PopulateLocalized<TemplatePortSource>(
                value => value == Connection.Template.PortSource);

            cbExpirationMode.PopulateLocalized<TemplateExpirationMode>(
                mode => mode == Connection.Template.ExpirationMode);

            // Static mode loads the spinners as 0, mirroring SaveInConnection, which stores zero
            // for non-Dynamic modes.
            sbDays.Value = cbExpirationMode.GetSelectedValue<TemplateExpirationMode>(-1) == TemplateExpirationMode.Static ? 0 : Connection.Template.ExpirationDays;
            sbMonths.Value = cbExpirationMode.GetSelectedValue<TemplateExpirationMode>(-1) == TemplateExpirationMode.Static ? 0 : Connection.Template.ExpirationMonths;

            cbTemplateFolder.Entry.Text = Connection.Template.Folder;
            txtDescription.Buffer.Text = Connection.Template.Description;

            viewPermissionPanel.LoadPermissionInControls(Connection);
            // Registering the panel makes SaveInConnection check CanSaveFromControls on it before
            // saving.
            permissionEditors.Add(viewPermissionPanel);

            foreach (var mandatoryProperty in Connection.Template.MandatoryProperties)
            {
                // Uses the same column layout as AddMandatoryProperty and EditMandatoryProperty,
                // with the entity in the last column.
                tvMandatoryProperties.AppendValues(
                    mandatoryProperty.PropertyName,
                    mandatoryProperty.MinimumLength,
                    mandatoryProperty.MaximumLength,
                    mandatoryProperty);
            }
        }

        private void OnExpirationModeChanged(object sender, EventArgs args)
        {
            // Re-evaluates visibility so switching modes swaps between the date button and the
            // spinners.
            SetControlStates();
        }

        private void OnConfigureDate(object sender, EventArgs args)
        {
            // The date is not edited in this view; it asks for a page change, and the button label
            // is updated later through OptionChanged.
            OptionChangeManager.SignalChanges(this, "GoToPage", UIResources.lblDescription);
        }
    }
}
