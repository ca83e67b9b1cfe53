/*
 * Edits a data source's session-recording settings: gateway recording, the legacy recording
 * server's connection details, the storage path and the SSH recording type. The constructor stores
 * the engine's data source before loading, because SupportSSHRecordingTypes and SetControlStates
 * both read that field. SetControlStates recomputes the visibility of the server frame, the server
 * details grid and the SSH settings frame. It runs at the end of loading and again whenever the
 * legacy server checkbox toggles.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Client.Helpers;
using Client.Utils;
using Client.Properties;

namespace Client.Views.SystemSettings.SessionRecordingSystemSettings
{
    public class SessionRecordingSystemSettingsView : BaseSystemSettingsView
    {
        const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly Frame frameRecordingServer;
        [Builder.Object]
        private readonly Frame frameRecordingSettings;
        [Builder.Object]
        private readonly Grid gridRecordingServerData;
        [Builder.Object]
        private readonly CheckButton chkEnableLegacyRecordingServer;
        [Builder.Object]
        private readonly CheckButton chkEnableDaldevelGatewayRecording;
        [Builder.Object]
        private readonly Entry txtRecordingServerName;
        [Builder.Object]
        private readonly Entry txtRecordingServerAuthenticationToken;
        [Builder.Object]
        private readonly Entry txtRecordingStoragePath;
        [Builder.Object]
        private readonly SpinButton sbRecordingServerPort;
        [Builder.Object]
        private readonly ComboBox cbSSHSessionRecordingType;

        private readonly BaseConnectionDataSource dataSource;

        public SessionRecordingSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private SessionRecordingSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(SessionRecordingSystemSettingsView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            // This assignment must come before LoadSettings, which reads the field through
            // SupportSSHRecordingTypes and SetControlStates.
            this.dataSource = engine.DataSource;
            LoadSettings(dataSource);
        }

        /// <summary>
        /// This is true for every data source that is not an RDMS one, null included. An RDMS data
        /// source counts only when it supports remote TRP recording.
        /// </summary>
        private bool SupportSSHRecordingTypes
            => !(dataSource is RDMSConnectionDataSource) || dataSource.SupportRemoteTRPRecording;

        /// <summary>
        /// When no row is active this falls back to RDM_Recording.
        /// </summary>
        private SessionRecordingType CurrentSSHSessionRecordingType
            => this.cbSSHSessionRecordingType.GetActiveIter(out TreeIter selectedIter) ? (SessionRecordingType)this.cbSSHSessionRecordingType.Model.GetValue(selectedIter, COMBOBOX_COLUMN_VALUE) : SessionRecordingType.RDM_Recording;

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.DaldevelGatewayRecordingEnabled = this.chkEnableDaldevelGatewayRecording.Active;
            dataSourceSettings.RecordingServerAuthenticationToken = this.txtRecordingServerAuthenticationToken.Text;
            dataSourceSettings.RecordingServerCommunicationPort = this.sbRecordingServerPort.ValueAsInt;
            dataSourceSettings.RecordingServerEnabled = this.chkEnableLegacyRecordingServer.Active;
            dataSourceSettings.RecordingServerName = this.txtRecordingServerName.Text;
            dataSourceSettings.RecordingStoragePath = this.txtRecordingStoragePath.Text;

            // When SSH types are unsupported, the combo box was never filled, and the stored SSH
            // type is left as it is.
            if (SupportSSHRecordingTypes)
                dataSourceSettings.SSHSessionRecordingType = this.CurrentSSHSessionRecordingType;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            this.chkEnableDaldevelGatewayRecording.Active = dataSourceSettings.DaldevelGatewayRecordingEnabled;
            this.txtRecordingServerAuthenticationToken.Text = dataSourceSettings.RecordingServerAuthenticationToken;
            this.sbRecordingServerPort.Value = dataSourceSettings.RecordingServerCommunicationPort;
            this.chkEnableLegacyRecordingServer.Active = dataSourceSettings.RecordingServerEnabled;
            this.txtRecordingServerName.Text = dataSourceSettings.RecordingServerName;
            this.txtRecordingStoragePath.Text = dataSourceSettings.RecordingStoragePath;

            // NotSet is excluded from the choices.
            if (SupportSSHRecordingTypes)
                WidgetUtils.PopulateLocalized<SessionRecordingType>(this.cbSSHSessionRecordingType, value => value == dataSourceSettings.SSHSessionRecordingType, new SessionRecordingType[] { SessionRecordingType.NotSet });

            // This runs after the checkbox values are set so that visibility matches the loaded
            // state.
            SetControlStates();
        }

        private void SetControlStates()
        {
            // The server frame is hidden when the data source is null or does not support a
            // recording server.
            this.frameRecordingServer.Visible = this.dataSource?.SupportRecordingServer ?? false;
            // The details grid shows only while the legacy server is enabled. Hidden values are
            // still written by Save.
            this.gridRecordingServerData.Visible = this.chkEnableLegacyRecordingServer.Active;
            this.frameRecordingSettings.Visible = SupportSSHRecordingTypes;
        }

        private void OnRecordingServerEnabled(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
