/*
 * Shows and edits a data source's recording-server and SSH session recording settings. The
 * constructor builds the widgets from the "MainWidget" builder object and fills them from the data
 * source's edit settings. It then decides which frames are visible. Save copies the controls back
 * into the settings object it is given. The SSH recording type combo is filled and saved only when
 * SupportSSHRecordingTypes holds. Toggling the enabled check box runs SetControlStates again.
 */
using System;

using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

using Client.Helpers;

namespace Client.Views.DataSourceSettings.SessionRecordingDataSourceSettings
{
	using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;
	public class SessionRecordingDataSourceSettingsView : BgalvoTecSourceSettingsView {
		/// <summary>
		/// The model column that holds the enum value behind each combo row.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		[Builder.Object] private readonly Frame frameRecordingServer;
		[Builder.Object] private readonly Frame frameRecordingSettings;
		[Builder.Object] private readonly Grid gridRecordingServerData;
		[Builder.Object] private readonly CheckButton chkRecordingServerEnabled;
		[Builder.Object] private readonly Entry txtRecordingServerName;
		[Builder.Object] private readonly Entry txtRecordingServerAuthenticationToken;
		[Builder.Object] private readonly Entry txtRecordingStoragePath;
		[Builder.Object] private readonly SpinButton sbRecordingServerPort;
		[Builder.Object] private readonly ComboBox cbSSHSessionRecordingType;

		private readonly BaseConnectionDataSource dataSource;
		
		/// <summary>
		/// True for any data source that is not an RDMSConnectionDataSource; for that type it is
		/// true only when SupportRemoteTRPRecording is set.
		/// </summary>
		private bool SupportSSHRecordingTypes =>
			!(dataSource is RDMSConnectionDataSource) || dataSource.SupportRemoteTRPRecording;
		
		private SessionRecordingType CurrentSSHSessionRecordingType {
			get {
				// With no active row, Undefined is returned.
				return cbSSHSessionRecordingType.GetActiveIter(out TreeIter iter) ?
					(SessionRecordingType) cbSSHSessionRecordingType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) :
					SessionRecordingType.Undefined;
			}
		}
		
		public SessionRecordingDataSourceSettingsView (BaseConnectionDataSource dataSource) :
			this(dataSource, BuilderHelper.CreateBuilder())
		{

		}

		private SessionRecordingDataSourceSettingsView (BaseConnectionDataSource dataSource,
			Builder builder) : 	base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			
			// This is stored before LoadSettings runs because SupportSSHRecordingTypes and
			// SetControlStates both read this field.
			this.dataSource = dataSource;
			LoadSettings(dataSource);
		}

		public override bool Save(DataSourceSettings dataSourceSettings)
		{
			dataSourceSettings.RecordingServerAuthenticationToken = txtRecordingServerAuthenticationToken.Text;
			dataSourceSettings.RecordingServerCommunicationPort = sbRecordingServerPort.ValueAsInt;
			dataSourceSettings.RecordingServerEnabled = chkRecordingServerEnabled.Active;
			dataSourceSettings.RecordingServerName = txtRecordingServerName.Text;
			dataSourceSettings.RecordingStoragePath = txtRecordingStoragePath.Text;

			// Uses the same condition that gated filling the combo, so an unfilled combo never
			// overwrites the stored SSH type.
			if (SupportSSHRecordingTypes)
			{
				dataSourceSettings.SSHSessionRecordingType = CurrentSSHSessionRecordingType;
			}
			
			return true;
		}

		private void LoadSettings(BaseConnectionDataSource dataSource)
		{
			DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();

			txtRecordingServerAuthenticationToken.Text = dataSourceSettings.RecordingServerAuthenticationToken;
			sbRecordingServerPort.Value = dataSourceSettings.RecordingServerCommunicationPort;
			chkRecordingServerEnabled.Active = dataSourceSettings.RecordingServerEnabled;
			txtRecordingServerName.Text = dataSourceSettings.RecordingServerName;
			txtRecordingStoragePath.Text = dataSourceSettings.RecordingStoragePath;

			if (SupportSSHRecordingTypes)
			{
				EnumHelper.PopulateLocalized(cbSSHSessionRecordingType,
					value => value == dataSourceSettings.SSHSessionRecordingType,
					new[] { default(SessionRecordingType) });
			}

			SetControlStates();
		}

		private void SetControlStates()
		{
			// Without a data source the server frame stays hidden. The server data grid follows
			// the check box, and the SSH frame follows SupportSSHRecordingTypes.
			frameRecordingServer.Visible = dataSource?.SupportRecordingServer ?? false;
			gridRecordingServerData.Visible = chkRecordingServerEnabled.Active;
			frameRecordingSettings.Visible = SupportSSHRecordingTypes;
		}

		/// <summary>
		/// Refreshes visibility after the enabled check box changes, so the server data grid tracks
		/// its state.
		/// </summary>
		private void OnRecordingServerEnabled(object sender, EventArgs args)
		{
			SetControlStates();
		}
	}
}
