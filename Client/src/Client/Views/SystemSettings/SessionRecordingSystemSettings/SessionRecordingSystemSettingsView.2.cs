/*
 * Edits a data source's session recording settings: the gateway recording flag, the legacy
 * recording server (name, token, port, storage path) and the SSH session recording type. The
 * constructor stores the data source, loads the edit settings into the widgets and decides which
 * frames are visible. A checkbox handler re-runs the visibility rules. Save copies the widgets
 * back and writes the SSH recording type only when the data source supports it.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;
using Client.Utils;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.SystemSettings.SessionRecordingSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class SessionRecordingSystemSettingsView : BaseSystemSettingsView
    {
        private const int COMBOBOX_COLUMN_VALUE = 1;

        // View

        // Recording Server Settings Frame

        // Recording Server Settings Frame - Recording Server Grid

        [Builder.Object]
        private readonly Frame frameRecordingServer;

        // Recording Server Settings Frame - Recording Server Setting Frame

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

        public SessionRecordingSystemSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// dataSource must be set before LoadSettings, because SupportSSHRecordingTypes and
        /// SetControlStates read the field and not the parameter.
        /// </summary>
        private SessionRecordingSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("SessionRecordingSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.dataSource = dataSource;
            LoadSettings(dataSource);
        }

        /// <summary>
        /// True for any data source that is not an RDMSConnectionDataSource. For that type it is
        /// true only when it supports remote TRP recording.
        /// </summary>
        private bool SupportSSHRecordingTypes => this.dataSource is not RDMSConnectionDataSource || this.dataSource.SupportRemoteTRPRecording;

        private SessionRecordingType CurrentSSHSessionRecordingType
        {
            get
            {
                if (this.cbSSHSessionRecordingType.GetActiveIter(out TreeIter treeIter))
                {
                    return (SessionRecordingType)this.cbSSHSessionRecordingType.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);
                }
                // Fallback when no row is active. The enum's default value is excluded when the
                // combo is filled.
                return SessionRecordingType.GatewayToServer;
            }
        }

        // Interface

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            // Recording
            dataSourceSettings.DaldevelGatewayRecordingEnabled = this.chkEnableDaldevelGatewayRecording.Active;
            // Server fields are saved even when their grid is hidden, so unchecking the legacy
            // server keeps the name, token, port and path.
            dataSourceSettings.RecordingServerAuthenticationToken = this.txtRecordingServerAuthenticationToken.Text;
            dataSourceSettings.RecordingServerCommunicationPort = this.sbRecordingServerPort.ValueAsInt;
            dataSourceSettings.RecordingServerEnabled = this.chkEnableLegacyRecordingServer.Active;
            dataSourceSettings.RecordingServerName = this.txtRecordingServerName.Text;
            dataSourceSettings.RecordingStoragePath = this.txtRecordingStoragePath.Text;

            // Without support the combo is never filled, so the stored SSH type is left as it was
            // instead of being overwritten by the fallback.
            if (this.SupportSSHRecordingTypes)
            {
                dataSourceSettings.SSHSessionRecordingType = this.CurrentSSHSessionRecordingType;
            }

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var myDataSourceSettings = dataSource.GetEditDataSourceSettings();

            // Recording
            this.chkEnableDaldevelGatewayRecording.Active = myDataSourceSettings.DaldevelGatewayRecordingEnabled;
            this.txtRecordingServerAuthenticationToken.Text = myDataSourceSettings.RecordingServerAuthenticationToken;
            this.sbRecordingServerPort.Value = myDataSourceSettings.RecordingServerCommunicationPort;
            this.chkEnableLegacyRecordingServer.Active = myDataSourceSettings.RecordingServerEnabled;
            this.txtRecordingServerName.Text = myDataSourceSettings.RecordingServerName;
            this.txtRecordingStoragePath.Text = myDataSourceSettings.RecordingStoragePath;

            if (this.SupportSSHRecordingTypes)
            {
                // The lambda marks the row equal to the stored type. Because
                // default(SessionRecordingType) is excluded, a stored default value matches none
                // of the offered rows.
                this.cbSSHSessionRecordingType.PopulateLocalized(value => value == myDataSourceSettings.SSHSessionRecordingType, excludedValues: new[] { default(SessionRecordingType) });
            }

            // Runs after every widget holds its loaded value, since the grid's visibility follows
            // the legacy checkbox.
            SetControlStates();
        }

        private void SetControlStates()
        {
            // The comparison with true hides the recording server frame both when dataSource is
            // null and when the flag is false.
            this.frameRecordingServer.Visible = dataSource?.SupportRecordingServer == true;
            this.gridRecordingServerData.Visible = this.chkEnableLegacyRecordingServer.Active;
            this.frameRecordingSettings.Visible = this.SupportSSHRecordingTypes;
        }

        // Events

        private void OnRecordingServerEnabled(object sender, System.EventArgs args)
        {
            // Re-applies visibility so the server data grid follows the legacy server checkbox.
            SetControlStates();
        }
    }
}
