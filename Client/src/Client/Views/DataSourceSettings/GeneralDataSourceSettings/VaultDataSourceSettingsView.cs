/*
 * Maps vault-wide data source settings onto builder-created controls and back again. The
 * constructor connects the controls, and LoadSettings copies the entry and root-label modes, the
 * sub-connection default, feature switches, comment length, auto check-in and maximum file size
 * from the data source's edit settings. SetControlStates then hides or disables controls that do
 * not apply. OnToggle reruns SetControlStates so dependent spin buttons follow their check boxes,
 * and Save writes every control back into the settings object it is handed and returns true.
 */
using System;


using Gtk;
using Gdk;

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;

using Client.Helpers;
using Client.Utils;

namespace Client.Views.DataSourceSettings.GeneralDataSourceSettings
{
	using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;
	public class VaultDataSourceSettingsView : BgalvoTecSourceSettingsView
	{
		/// <summary>
		/// Column of each combo model holding the enum value that the Current properties read back
		/// and cast.
		/// </summary>
		const int COMBOBOX_COLUMN_VALUE = 1;

		[Builder.ObjectAttribute] private readonly Label lblCheckInMinutes;
		[Builder.ObjectAttribute] private readonly Label lblMinimumLengthChar;

		[Builder.ObjectAttribute] private readonly SpinButton sbAutomaticCheckInAfter;
		[Builder.ObjectAttribute] private readonly SpinButton sbMinimumCommentLength;
		[Builder.ObjectAttribute] private readonly SpinButton sbFileSize;

		[Builder.ObjectAttribute] private readonly CheckButton chkAllowUserSpecificSettings;
		[Builder.ObjectAttribute] private readonly CheckButton chkAllowDatabaseCleanUp;
		[Builder.ObjectAttribute] private readonly CheckButton chkAllowShortcuts;
		[Builder.ObjectAttribute] private readonly CheckButton chkAllowConnectionStates;
		[Builder.ObjectAttribute] private readonly CheckButton chkAllowVirtualFolders;
		[Builder.ObjectAttribute] private readonly CheckButton chkAutomaticCheckInAfter;
		[Builder.ObjectAttribute] private readonly CheckButton chkAllowLocalFavorites;
		[Builder.ObjectAttribute] private readonly CheckButton chkAllowLogCommentsEditing;

		[Builder.ObjectAttribute] private readonly ComboBox cbAllowSubConnections;
		[Builder.ObjectAttribute] private readonly ComboBox cbAddEntryMode;
		[Builder.ObjectAttribute] private readonly ComboBox cbDefaultVaultRootLabel;

		private readonly BaseConnectionDataSource dataSource;

		public VaultDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
		{
		}

		private VaultDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			// Autoconnect fills the marked fields before LoadSettings and SetControlStates use
			// them; SetControlStates runs last because it reads check states that LoadSettings has
			// just set.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.dataSource = dataSource;

			this.LoadSettings(dataSource);
			this.SetControlStates();
		}

		private DefaultBoolean CurrentAllowSubConnections
		{
			get
			{
				// No active row yields Default; the other two properties fall back to
				// CurrentRootFolder and DataSourceName.
				if (this.cbAllowSubConnections.GetActiveIter(out var iter))
				{
					return (DefaultBoolean)this.cbAllowSubConnections.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return DefaultBoolean.Default;
			}
		}
		
		private AddEntryMode CurrentAddEntryMode
		{
			get
			{
				if (this.cbAddEntryMode.GetActiveIter(out var iter))
				{
					return (AddEntryMode)this.cbAddEntryMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return AddEntryMode.CurrentRootFolder;
			}
		}
		
		private VaultRootLabel CurrentDefaultVaultRootLabel
		{
			get
			{
				if (this.cbDefaultVaultRootLabel.GetActiveIter(out var iter))
				{
					return (VaultRootLabel)this.cbDefaultVaultRootLabel.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}
				
				return VaultRootLabel.DataSourceName;
			}
		}

		public override bool Save(DataSourceSettings dataSourceSettings)
		{
			dataSourceSettings.AddEntryMode = this.CurrentAddEntryMode;
			dataSourceSettings.DefaultVaultRootLabel = this.CurrentDefaultVaultRootLabel;
			dataSourceSettings.AllowVirtualGroups = this.chkAllowVirtualFolders.Active;
			dataSourceSettings.AllowConnectionStates = this.chkAllowConnectionStates.Active;
			dataSourceSettings.AllowLogCommentsEditing = this.chkAllowLogCommentsEditing.Active;
			dataSourceSettings.CommentMinimumLength = this.sbMinimumCommentLength.ValueAsInt;
			// The settings store a disable flag, so the allow box is inverted on the way out, just
			// as it is on the way in at load.
			dataSourceSettings.DisableLocalFavorites = !this.chkAllowLocalFavorites.Active;
			dataSourceSettings.AllowUserSpecificSettings = this.chkAllowUserSpecificSettings.Active;
			dataSourceSettings.AllowShortcuts = this.chkAllowShortcuts.Active;
			dataSourceSettings.AllowDatabaseCleanUp = this.chkAllowDatabaseCleanUp.Active;
			dataSourceSettings.AllowSubConnection = this.CurrentAllowSubConnections;
			
			// Auto check-in is stored as on only when the box is both enabled and checked.
			dataSourceSettings.IsAutoCheckIn = this.chkAutomaticCheckInAfter.Sensitive && this.chkAutomaticCheckInAfter.Active;

			// With auto check-in off, the minutes value is reset to 60 instead of keeping whatever
			// the spin button shows.
			if (dataSourceSettings.IsAutoCheckIn)
			{
				dataSourceSettings.AutoCheckInAfter = this.sbAutomaticCheckInAfter.ValueAsInt;
			}
			else
			{
				dataSourceSettings.AutoCheckInAfter = 60;
			}

			// Saved in whole megabytes, the same unit as the upper bound set on this spin in
			// LoadSettings.
			dataSourceSettings.MaxFileSizeMByte = this.sbFileSize.ValueAsInt;

			return true;
		}

		private void LoadSettings(BaseConnectionDataSource dataSource)
		{
			var dataSourceSettings = dataSource.GetEditDataSourceSettings();

			this.chkAllowVirtualFolders.Active = dataSourceSettings.AllowVirtualGroups;
			this.chkAllowConnectionStates.Active = dataSourceSettings.AllowConnectionStates;
			this.chkAllowLogCommentsEditing.Active = dataSourceSettings.AllowLogCommentsEditing;
			this.sbMinimumCommentLength.Value = dataSourceSettings.CommentMinimumLength;
			this.chkAllowLocalFavorites.Active = !dataSourceSettings.DisableLocalFavorites;
			this.chkAllowUserSpecificSettings.Active = dataSourceSettings.AllowUserSpecificSettings;
			this.chkAllowShortcuts.Active = dataSourceSettings.AllowShortcuts;
			// Shortcut visibility is fixed here from the data source's security support and is not
			// revisited by SetControlStates.
			this.chkAllowShortcuts.Visible = dataSource.Security.IsAllowShortcutSupported;
			this.chkAllowDatabaseCleanUp.Active = dataSourceSettings.AllowDatabaseCleanUp;

			this.cbAddEntryMode.PopulateLocalized<AddEntryMode>(value => value == dataSourceSettings.AddEntryMode);
			this.cbDefaultVaultRootLabel.PopulateLocalized<VaultRootLabel>(value => value == dataSourceSettings.DefaultVaultRootLabel);
			this.cbAllowSubConnections.PopulateLocalized<DefaultBoolean>(value => value == dataSourceSettings.AllowSubConnection);

			this.chkAutomaticCheckInAfter.Active = dataSourceSettings.IsAutoCheckIn;

			// The minutes spin is filled only when auto check-in is on; otherwise it keeps its
			// builder default.
			if (dataSourceSettings.IsAutoCheckIn)
			{
				this.sbAutomaticCheckInAfter.Value = dataSourceSettings.AutoCheckInAfter;
			}

			this.sbFileSize.Value = dataSourceSettings.MaxFileSizeMByte;
			
			// A server data source is cast to RDMSConnectionDataSource and its server-reported
			// maximum upload size is used; other types use the absolute maximum from the settings.
			// Both values are byte counts.
			var uploadLimitKilobytes = dataSource.DataSourceType == DataSourceType.RDMServer
				? ((RDMSConnectionDataSource)dataSource).ServerInfo.MaxUploadSizeByte
				: dataSourceSettings.FileSizeAboluteMaxBytes;
			
			// Integer division by 1024 twice turns bytes into whole megabytes and drops any
			// remainder: 15728640 / 1024 / 1024 gives 15, while 15728639 gives 14.
			var uploadLimitMegaBytes = uploadLimitKilobytes / 1024 / 1024;
			this.sbFileSize.Adjustment.Upper = uploadLimitMegaBytes;
		}

		private void SetControlStates()
		{
			// Virtual folders are hidden when there is no data source or it is a server type;
			// connection states need a data source whose State reports support.
			this.chkAllowVirtualFolders.Visible = VirtualFolderAllowed();
			this.chkAllowConnectionStates.Visible = this.dataSource != null && this.dataSource.State.IsSupported;
			// Each spin button and its unit label share sensitivity with the check box that
			// governs them: check-in minutes with auto check-in, and minimum length with log
			// comment editing.
			this.sbAutomaticCheckInAfter.Sensitive = this.chkAutomaticCheckInAfter.Active;
			this.lblCheckInMinutes.Sensitive = this.sbAutomaticCheckInAfter.Sensitive;

			this.sbMinimumCommentLength.Sensitive = this.chkAllowLogCommentsEditing.Active;
			this.lblMinimumLengthChar.Sensitive = this.sbMinimumCommentLength.Sensitive;
		}

		/// <summary>
		/// Returns false for a missing data source and for RDMServer, and true for every other
		/// type.
		/// </summary>
		private bool VirtualFolderAllowed()
		{
			if (this.dataSource == null)
			{
				return false;
			}

			if (this.dataSource.DataSourceType == DataSourceType.RDMServer)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Shared toggle handler; re-deriving all states at once keeps the dependent controls in
		/// step whichever box changed.
		/// </summary>
		private void OnToggle(object sender, EventArgs args)
		{
			this.SetControlStates();
		}
	}
}
