/*
 * Edits vault-wide behaviour of a data source through check boxes, spin buttons, enum combo boxes
 * and a status menu button. The constructor takes the data source and its current settings. It
 * puts a StatusMenuButton built on those settings in place of the builder's placeholder menu
 * button, loads every control, and then sets visibility and sensitivity; OnToggle repeats that
 * last step. Save copies control values into the settings object passed in and uses fixed defaults
 * where a feature is off. It also copies the forced default status from the settings instance held
 * since construction.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Gtk;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class VaultSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Column of each combo model that stores the enum value; all three Current getters read
        /// it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.ObjectAttribute]
        readonly Label lblCheckInMinutes;
        [Builder.ObjectAttribute]
        readonly Label lblMinimumLengthChar;
        [Builder.ObjectAttribute]
        readonly SpinButton sbAutomaticCheckInAfter;
        [Builder.ObjectAttribute]
        readonly SpinButton sbMinimumCommentLength;
        [Builder.ObjectAttribute]
        readonly SpinButton sbFileSize;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAllowUserSpecificSettings;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAllowDatabaseCleanUp;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAllowShortcuts;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAllowConnectionStates;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAllowVirtualFolders;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAutomaticCheckInAfter;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAllowLocalFavorites;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAllowLogCommentsEditing;
        [Builder.ObjectAttribute]
        readonly ComboBox cbAllowSubConnections;
        [Builder.ObjectAttribute]
        readonly ComboBox cbAddEntryMode;
        [Builder.ObjectAttribute]
        readonly ComboBox cbDefaultVaultRootLabel;
        [Builder.ObjectAttribute]
        readonly ComboBox cbDefaultVaultVisibility;
        /// <summary>
        /// Placeholder from the builder file. After construction it refers to the same widget as
        /// mnuDefaultStatus.
        /// </summary>
        [Builder.ObjectAttribute]
        readonly MenuButton _mnuDefaultStatus;
        readonly StatusMenuButton mnuDefaultStatus;

        readonly BaseConnectionDataSource dataSource;
        /// <summary>
        /// Settings read at construction. LoadSettings fills the controls from them, and Save takes
        /// only the forced-status values from them.
        /// </summary>
        readonly DataSourceSettings dataSourceSettings;
        ConnectionStatusDescriptor[] statusDescriptorsCache;
        
        public VaultSystemSettingsView(ConnectionEngine engine) 
            : this(BuilderHelper.CreateBuilder(), engine) { }
        
        VaultSystemSettingsView(Builder builder, ConnectionEngine engine) 
            : base(engine, builder.GetRawOwnedObject("VaultSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            dataSource = engine.DataSource;
            dataSourceSettings = dataSource.GetDataSourceSettings();
            
            mnuDefaultStatus = new StatusMenuButton(engine, dataSourceSettings);
            // Puts the new status button in place of the builder placeholder, so the real control
            // is the one in the layout.
            WidgetUtils.ReplaceBy(_mnuDefaultStatus, mnuDefaultStatus, true);

            // Points the builder field at the replacement, so both fields refer to the widget now
            // shown.
            _mnuDefaultStatus = mnuDefaultStatus;
            
            // Values are loaded before SetControlStates, so visibility and sensitivity follow the
            // loaded state.
            LoadSettings();
            SetControlStates();
        }

        DefaultBoolean CurrentAllowSubConnections
        {
            get
            {
                if (cbAllowSubConnections.GetActiveIter(out TreeIter iter))
                {
                    return (DefaultBoolean)cbAllowSubConnections.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                // With no active entry the getter returns default(DefaultBoolean), the enum's zero
                // value.
                return default;
            }
        }
        
        AddEntryMode CurrentAddEntryMode
        {
            get
            {
                if (cbAddEntryMode.GetActiveIter(out TreeIter iter))
                {
                    return (AddEntryMode)cbAddEntryMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                // Falls back to CreateNew when the combo has no active entry.
                return AddEntryMode.CreateNew;
            }
        }
        
        VaultRootLabel CurrentDefaultVaultRootLabel
        {
            get
            {
                if (cbDefaultVaultRootLabel.GetActiveIter(out TreeIter iter))
                {
                    return (VaultRootLabel)cbDefaultVaultRootLabel.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                // Falls back to DataSourceName when the combo has no active entry.
                return VaultRootLabel.DataSourceName;
            }
        }

        /// <summary>
        /// The parameter has the same name as the field. Bare dataSourceSettings here is the target
        /// being written, and this.dataSourceSettings is the copy loaded at construction.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.AddEntryMode = CurrentAddEntryMode;
            dataSourceSettings.DefaultVaultRootLabel = CurrentDefaultVaultRootLabel;
            dataSourceSettings.VaultAllowAccessRequestRole = cbDefaultVaultVisibility.GetSelectedValue<VaultAllowAccessRequestRole>();
            dataSourceSettings.AllowVirtualGroups = chkAllowVirtualFolders.Active;
            dataSourceSettings.AllowConnectionStates = chkAllowConnectionStates.Active;
            dataSourceSettings.AllowLogCommentsEditing = chkAllowLogCommentsEditing.Active;
            dataSourceSettings.CommentMinimumLength = sbMinimumCommentLength.ValueAsInt;
            // The check box shows "allow" while the setting stores "disable", so the value is
            // negated both here and in LoadSettings.
            dataSourceSettings.DisableLocalFavorites = !chkAllowLocalFavorites.Active;
            dataSourceSettings.AllowUserSpecificSettings = chkAllowUserSpecificSettings.Active;
            dataSourceSettings.AllowShortcuts = chkAllowShortcuts.Active;
            dataSourceSettings.AllowDatabaseCleanUp = chkAllowDatabaseCleanUp.Active;
            dataSourceSettings.AllowSubConnection = CurrentAllowSubConnections;

            // Auto check-in is saved as on only when the box is both sensitive and ticked.
            // Otherwise the minutes become the fixed 60 and the spin value is dropped.
            dataSourceSettings.IsAutoCheckIn = chkAutomaticCheckInAfter.Sensitive && chkAutomaticCheckInAfter.Active;
            if (dataSourceSettings.IsAutoCheckIn)
            {
                dataSourceSettings.AutoCheckInAfter = sbAutomaticCheckInAfter.ValueAsInt;
            }
            else
            {
                dataSourceSettings.AutoCheckInAfter = 60;
            }

            dataSourceSettings.MaxFileSizeMByte = sbFileSize.ValueAsInt;
            // No control on this view edits the forced status. It is taken from the instance the
            // StatusMenuButton was built with.
            dataSourceSettings.ForceDefaultStatus = this.dataSourceSettings.ForceDefaultStatus;
            dataSourceSettings.ForceDefaultStatusMessage = this.dataSourceSettings.ForceDefaultStatusMessage;
            return true;
        }

        void LoadSettings()
        {
            chkAllowVirtualFolders.Active = dataSourceSettings.AllowVirtualGroups;
            chkAllowConnectionStates.Active = dataSourceSettings.AllowConnectionStates;
            chkAllowLogCommentsEditing.Active = dataSourceSettings.AllowLogCommentsEditing;
            sbMinimumCommentLength.Value = dataSourceSettings.CommentMinimumLength;
            chkAllowLocalFavorites.Active = !dataSourceSettings.DisableLocalFavorites;
            chkAllowUserSpecificSettings.Active = dataSourceSettings.AllowUserSpecificSettings;
            chkAllowShortcuts.Active = dataSourceSettings.AllowShortcuts;
            // Shortcut support decides only visibility. Save still writes the box's value when it
            // is hidden.
            chkAllowShortcuts.Visible = dataSource.Security.IsAllowShortcutSupported;
            chkAllowDatabaseCleanUp.Active = dataSourceSettings.AllowDatabaseCleanUp;

            cbAddEntryMode.PopulateLocalized<AddEntryMode>(value => value == dataSourceSettings.AddEntryMode);
            
            cbDefaultVaultRootLabel.PopulateLocalized<VaultRootLabel>(value => value == dataSourceSettings.DefaultVaultRootLabel);

            // Only Session and Limited are offered. The override map gives Public the localized
            // text of Session, or an empty string if that lookup returns null. Save reads the
            // choice back through GetSelectedValue.
            cbDefaultVaultVisibility.PopulateLocalized(
                value => value == dataSourceSettings.VaultAllowAccessRequestRole,
                [
                    VaultAllowAccessRequestRole.Session, 
                    VaultAllowAccessRequestRole.Limited
                ],
                new Dictionary<VaultAllowAccessRequestRole, string>
                {
                    [VaultAllowAccessRequestRole.Public] = LocalizationManager.GetEnumText(VaultAllowAccessRequestRole.Session) ?? "" 
                });

            cbAllowSubConnections.PopulateLocalized<DefaultBoolean>(value => value == dataSourceSettings.AllowSubConnection);
            
            chkAutomaticCheckInAfter.Active = dataSourceSettings.IsAutoCheckIn;
            // The minutes are loaded only when auto check-in is on. Otherwise the spin keeps its
            // builder default until Save replaces it with 60.
            if (dataSourceSettings.IsAutoCheckIn)
            {
                sbAutomaticCheckInAfter.Value = dataSourceSettings.AutoCheckInAfter;
            }

            sbFileSize.Value = dataSourceSettings.MaxFileSizeMByte;
            // Upper bound in megabytes. RDMS sources use the server's upload limit, other types
            // use the settings' absolute maximum, and the byte count is divided by 1024 twice; for
            // example, 104857600 bytes gives 100.
            var maxFileSizeMByte = (dataSource.DataSourceType == DataSourceType.RDMS
                                     ? (dataSource as RDMSConnectionDataSource)!.ServerInfo
                                       .MaxUploadSizeByte
                                     : dataSourceSettings.FileSizeAboluteMaxBytes) / 1024 / 1024;
            sbFileSize.Adjustment!.Upper = maxFileSizeMByte;
        }

        void SetControlStates()
        {
            chkAllowVirtualFolders.Visible = VirtualFolderAllowed();
            // The connection-states box is shown only when a data source exists and its State
            // support flag is set.
            chkAllowConnectionStates.Visible = dataSource != null && dataSource.State.IsSupported;

            // The minutes label follows the spin's sensitivity, so both grey out together when
            // auto check-in is off.
            sbAutomaticCheckInAfter.Sensitive = chkAutomaticCheckInAfter.Active;
            lblCheckInMinutes.Sensitive = sbAutomaticCheckInAfter.Sensitive;
            
            // The minimum comment length is editable only while log comment editing is allowed;
            // its label follows the spin.
            sbMinimumCommentLength.Sensitive = chkAllowLogCommentsEditing.Active;
            lblMinimumLengthChar.Sensitive = sbMinimumCommentLength.Sensitive;
        }
        
        /// <summary>
        /// Returns false when there is no data source or when it is an RDMS source, and true for
        /// every other type.
        /// </summary>
        bool VirtualFolderAllowed()
        {
            if (this.dataSource == null)
            {
                return false;
            }
            
            if (this.dataSource.DataSourceType == DataSourceType.RDMS)
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Toggle handler that recomputes all dependent states, whichever box changed.
        /// </summary>
        void OnToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

    }
}
