/*
 * Edits vault-wide data source options on a GTK settings page: entry creation mode, root label,
 * access-request role, sub-connections, log comment editing, auto check-in, file size limit and
 * several allow toggles. The constructor binds the widgets, then LoadSettings copies the edit
 * settings into them and applies limits taken from the data source, and SetControlStates works out
 * visibility and sensitivity. OnToggle runs SetControlStates again when a checkbox changes. Save
 * reads every widget back into the given settings, using the Current* properties for the combo
 * boxes, which fall back to the enum default when no row is selected. The dataSource field is kept
 * so SetControlStates can query what the data source supports after construction.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using WidgetUtils = Client.Utils.WidgetUtils;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    public class VaultSystemSettingsView : BaseSystemSettingsView
    {
// ReSharper disable InconsistentNaming
        private const int COMBOBOX_COLUMN_VALUE = 1;

#pragma warning disable 0649
        [Builder.Object] private readonly Label lblCheckInMinutes;
        [Builder.Object] private readonly Label lblMinimumLengthChar;

        [Builder.Object] private readonly SpinButton sbAutomaticCheckInAfter;
		[Builder.Object] private readonly SpinButton sbMinimumCommentLength;
        [Builder.Object] private readonly SpinButton sbFileSize;

		[Builder.Object] private readonly CheckButton chkAllowUserSpecificSettings;
        [Builder.Object] private readonly CheckButton chkAllowDatabaseCleanUp;
        [Builder.Object] private readonly CheckButton chkAllowShortcuts;
        [Builder.Object] private readonly CheckButton chkAllowConnectionStates;
        [Builder.Object] private readonly CheckButton chkAllowVirtualFolders;
		[Builder.Object] private readonly CheckButton chkAutomaticCheckInAfter;
		[Builder.Object] private readonly CheckButton chkAllowLocalFavorites;
        [Builder.Object] private readonly CheckButton chkAllowLogCommentsEditing;

		[Builder.Object] private readonly ComboBox cbAllowSubConnections;
        [Builder.Object] private readonly ComboBox cbAddEntryMode;
        [Builder.Object] private readonly ComboBox cbDefaultVaultRootLabel;
        [Builder.Object] private readonly ComboBox cbDefaultVaultVisibility;
#pragma warning restore 0649
        // ReSharper restore InconsistentNaming

        private readonly BaseConnectionDataSource dataSource;

        public VaultSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/SystemSettings/GeneralSystemSettings/VaultSystemSettingsView.cs"))
        {
        }

        private VaultSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(VaultSystemSettingsView)))
        {
            // The fields stay null until Autoconnect binds them, so this comes before
            // LoadSettings; SetControlStates comes after LoadSettings because it reads the loaded
            // Active states.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSource = dataSource;

            LoadSettings(dataSource);
            SetControlStates();
        }

        /// <summary>
        /// Reads through the combo's own Model and returns default(DefaultBoolean) when no row is
        /// active; the two properties below follow the same pattern.
        /// </summary>
        private DefaultBoolean CurrentAllowSubConnections
        {
            get
            {
                if (cbAllowSubConnections.GetActiveIter(out var iter))
                {
                    return (DefaultBoolean)cbAllowSubConnections.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return default;
            }
        }

	    private AddEntryMode CurrentAddEntryMode
	    {
		    get
		    {
			    if (cbAddEntryMode.GetActiveIter(out var iter))
			    {
				    return (AddEntryMode)cbAddEntryMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
			    }

			    return default;
		    }
	    }

	    private VaultRootLabel CurrentDefaultVaultRootLabel
	    {
		    get
		    {
			    if (cbDefaultVaultRootLabel.GetActiveIter(out var iter))
			    {
				    return (VaultRootLabel)cbDefaultVaultRootLabel.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
			    }

			    return default;
		    }
	    }

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.AddEntryMode = CurrentAddEntryMode;
            dataSourceSettings.DefaultVaultRootLabel = CurrentDefaultVaultRootLabel;
			dataSourceSettings.VaultAllowAccessRequestRole = WidgetUtils.GetSelectedValue<VaultAllowAccessRequestRole>(cbDefaultVaultVisibility, -1);

			dataSourceSettings.AllowVirtualGroups = chkAllowVirtualFolders.Active;
            dataSourceSettings.AllowConnectionStates = chkAllowConnectionStates.Active;

            dataSourceSettings.AllowLogCommentsEditing = chkAllowLogCommentsEditing.Active;
            dataSourceSettings.CommentMinimumLength = sbMinimumCommentLength.ValueAsInt;

            // The checkbox shows the positive meaning, so the stored flag is its inverse, here and
            // in LoadSettings.
            dataSourceSettings.DisableLocalFavorites = !chkAllowLocalFavorites.Active;

            dataSourceSettings.AllowUserSpecificSettings = chkAllowUserSpecificSettings.Active;
            dataSourceSettings.AllowShortcuts = chkAllowShortcuts.Active;
            dataSourceSettings.AllowDatabaseCleanUp = chkAllowDatabaseCleanUp.Active;

            dataSourceSettings.AllowSubConnection = CurrentAllowSubConnections;

            // Auto check-in is saved as on only if the checkbox is both sensitive and active. When
            // it is off, the interval saved is a fixed 60 whatever the spin button shows, e.g.
            // unchecked with 15 in the box stores 60.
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

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
			chkAllowVirtualFolders.Active = dataSourceSettings.AllowVirtualGroups;
            chkAllowConnectionStates.Active = dataSourceSettings.AllowConnectionStates;
            chkAllowLogCommentsEditing.Active = dataSourceSettings.AllowLogCommentsEditing;
            sbMinimumCommentLength.Value = dataSourceSettings.CommentMinimumLength;
            chkAllowLocalFavorites.Active = !dataSourceSettings.DisableLocalFavorites;

            chkAllowUserSpecificSettings.Active = dataSourceSettings.AllowUserSpecificSettings;

            chkAllowShortcuts.Active = dataSourceSettings.AllowShortcuts;
            // The value is loaded even when the checkbox is hidden, so for a source without
            // shortcut support Save writes the stored value back unchanged.
            chkAllowShortcuts.Visible = dataSource.Security.IsAllowShortcutSupported;

            chkAllowDatabaseCleanUp.Active = dataSourceSettings.AllowDatabaseCleanUp;

	        // Each predicate makes the entry equal to the stored value the active row.
	        WidgetUtils.PopulateLocalized(cbAddEntryMode, value => value == dataSourceSettings.AddEntryMode);

	        WidgetUtils.PopulateLocalized(cbDefaultVaultRootLabel, value => value == dataSourceSettings.DefaultVaultRootLabel);

            // Only these two roles are offered; the dictionary passed below maps the enum's
            // default value to Collaborator's localized text, or to an empty string when that
            // lookup returns null.
            var defaultVaultVisibilityChoices = new[]
            {
	            VaultAllowAccessRequestRole.Collaborator,
	            VaultAllowAccessRequestRole.Viewer
            };

			WidgetUtils.PopulateLocalized(cbDefaultVaultVisibility, value => value == dataSourceSettings.VaultAllowAccessRequestRole, defaultVaultVisibilityChoices,
				new Dictionary<VaultAllowAccessRequestRole, string>
				{
					{ default,LocalizationManager.GetEnumText(VaultAllowAccessRequestRole.Collaborator) ?? "" }
				});

			WidgetUtils.PopulateLocalized(cbAllowSubConnections, value => value == dataSourceSettings.AllowSubConnection);

            chkAutomaticCheckInAfter.Active = dataSourceSettings.IsAutoCheckIn;
            // When auto check-in is off, the spin button keeps its builder value, and Save ignores
            // it anyway.
            if (dataSourceSettings.IsAutoCheckIn)
            {
                sbAutomaticCheckInAfter.Value = dataSourceSettings.AutoCheckInAfter;
            }

            sbFileSize.Value = dataSourceSettings.MaxFileSizeMByte;

            // Upper limit in whole MiB, truncated by integer division. An RDMS source uses its
            // server's maximum upload size, which relies on that type being an
            // RDMSConnectionDataSource for the cast; other sources use the settings' absolute
            // maximum. E.g. 10,485,760 bytes gives 10, 1,500,000 gives 1, and anything under
            // 1,048,576 gives 0.
            int mbFileSize = (dataSource.DataSourceType == DataSourceType.RDMS
                ? ((RDMSConnectionDataSource)dataSource).ServerInfo.MaxUploadSizeByte
                : dataSourceSettings.FileSizeAboluteMaxBytes) / (1024 * 1024);
            sbFileSize.Adjustment.Upper = mbFileSize;
        }

        private void SetControlStates()
        {
			chkAllowVirtualFolders.Visible = VirtualFolderAllowed();
            // Hidden when there is no data source or when its state feature is unsupported.
            chkAllowConnectionStates.Visible = dataSource != null && dataSource.State.IsSupported;

            sbAutomaticCheckInAfter.Sensitive = chkAutomaticCheckInAfter.Active;
            // Each label follows its spin button's sensitivity, so the unit text greys out with
            // it.
            lblCheckInMinutes.Sensitive = sbAutomaticCheckInAfter.Sensitive;

            sbMinimumCommentLength.Sensitive = chkAllowLogCommentsEditing.Active;
            lblMinimumLengthChar.Sensitive = sbMinimumCommentLength.Sensitive;
        }

        /// <summary>
        /// Returns false for a missing data source or an RDMS one; every other data source type
        /// allows virtual folders.
        /// </summary>
        private bool VirtualFolderAllowed()
        {
            if (dataSource == null)
            {
                return false;
            }
            if (dataSource.DataSourceType == DataSourceType.RDMS)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has the event-handler signature for checkbox toggles; recomputing all states keeps the
        /// spin buttons and their labels in step with their checkboxes.
        /// </summary>
        private void OnToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
