/*
 * Holds the state of one opened session: its connection, type, process, identifiers and session
 * recording decision. All recording choices are made once, inside the main constructor. That
 * constructor asks either the given recording parameters or the connection service whether to
 * record, prompts the user when recording is optional, and resolves a file name. A failed or
 * refused file name turns recording off, while a cancel also sets CancelOpenConnection so the
 * caller can stop opening. Afterwards, IsClosed merges an explicit close flag with a check on the
 * process, and a derived result can override the virtual display and close members.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

#pragma warning disable 1591
namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
	public class ConnectionResult
    {
        /// <summary>
        /// Static, so it is shared by every result. It is set the first time HasExited throws, so
        /// that log message is written at most once per process lifetime.
        /// </summary>
        private static bool _closeAfterConnectCloseException = false;

        /// <summary>
        /// Only the IsClosed setter changes this, and it can only turn it from false to true.
        /// </summary>
        private bool _isClose = false;

        private int? _activeTime = null;
        private bool _cancelOpenConnection = false;
        private Connection _connection;
        private string _connectionSubType;
        private ConnectionType _connectionType;
        private Guid _dataSourceID;
        private DefaultBoolean _forceLocalhost = DefaultBoolean.Default;
        private bool _hasCloseComment = false;
        private bool _hasSessionRecording = false;
        private Guid _id;
        private OpenConnectionMode _openConnectionMode;
        private string _originalConnectionID;
        private Process _process;
        private string _repositoryID;
        private string _sessionRecordingFileName;
        private string _sessionRecordingID;

        private SessionRecordingMode _sessionRecordingMode;

        /// <summary>
        /// Exposed as VpnDynamicPort; the constructor sets it to -1 until a port is assigned.
        /// </summary>
        private int _sshTunnelDynamicPort;

        /// <summary>
        /// Passes a null subtype. The result gets a new ID, and recording is resolved through the
        /// connection service.
        /// </summary>
        public ConnectionResult(ConnectionType connectionType, Connection connection, OpenConnectionMode openConnectionMode, Process process) 
            : this(connectionType, null, connection, openConnectionMode, process)		{
		}

        public ConnectionResult(ConnectionType connectionType, string connectionSubType, Connection connection, OpenConnectionMode openConnectionMode, Process process) 
            : this(Guid.NewGuid(), connectionType, connectionSubType, connection, openConnectionMode, process)
        {
        }

        /// <summary>
        /// The session recording is resolved through the given parameters instead of the connection service.
        /// </summary>
        public ConnectionResult(ConnectionType connectionType, Connection connection, OpenConnectionMode openConnectionMode, Process process, IBusinessSessionRecordingParameters recordingParameters)
            : this(Guid.NewGuid(), connectionType, null, connection, openConnectionMode, process, recordingParameters)
        {
        }

        /// <summary>
        /// Fields are assigned first, because the recording steps below read _id and may return
        /// early. If the connection is null, or there are neither recording parameters nor a
        /// connection service, the recording fields keep their defaults and no recording happens.
        /// </summary>
        public ConnectionResult(Guid id,ConnectionType connectionType, string connectionSubType, Connection connection, OpenConnectionMode openConnectionMode, Process process, IBusinessSessionRecordingParameters recordingParameters = null)
        {
            this.Process = process;
            this.ConnectionType = connectionType;
            this.ConnectionSubType = connectionSubType;
            this.Connection = connection;
            this._id = id;
            this.OpenConnectionMode = openConnectionMode;

            // DataSourceID stays Guid.Empty when there is no current data source.
            if (BusinessManager.DataSourceService.DataSourceID.HasValue)
            {
                this._dataSourceID = BusinessManager.DataSourceService.DataSourceID.Value;
            }

            if (BusinessManager.DataSourceService.RepositoryID != null)
            {
                this._repositoryID = BusinessManager.DataSourceService.RepositoryID;
            }
            this._sshTunnelDynamicPort = -1;
            _forceLocalhost = DefaultBoolean.Default;
            this._originalConnectionID = String.Empty;
            if (connection != null)
            {
                // Makes sure one of the two sources exists before the null-coalescing calls below
                // fall back to the connection service.
                if (recordingParameters != null || BusinessManager.ConnectionService != null)
                {
                    // When recordingParameters is not null its answer is used, even if it is
                    // false. The connection service is consulted only when recordingParameters is
                    // null.
                    if (recordingParameters?.IsSessionRecordingSupported(connection) ?? BusinessManager.ConnectionService.SupportSessionRecording(connection))
                    {
                        // By default, we assume that the session will not be recorded.
                        var hasSessionRecording = false;

                        // We resolve the session recording mode for this connection.
                        this._sessionRecordingMode = recordingParameters?.ResolveSessionRecordingMode(connection) ?? BusinessManager.ConnectionService.ResolveSessionRecordingMode(connection);

                        // Any mode other than Enabled or Required leaves hasSessionRecording
                        // false, so nothing is recorded.
                        switch (this._sessionRecordingMode)
                        {
                            case SessionRecordingMode.Enabled:
                                // We prompt the user and we set the HasSessionRecording value with his answer.
                                hasSessionRecording = this.PromptForSessionRecordingConfirmation();
                                break;
                            case SessionRecordingMode.Required:
                                // The session recording is required, we consider the session to be recorded.
                                hasSessionRecording = true;
                                break;
                        }

                        this._hasSessionRecording = hasSessionRecording;
                        // A target is resolved only on the parameters path. Through the connection
                        // service, SessionRecordingTarget stays null.
                        if (hasSessionRecording && recordingParameters != null)
                            this.SessionRecordingTarget = recordingParameters.ResolveSessionRecordingTarget(connection);

                        // If we don't have session recording, we are done.
                        if (!hasSessionRecording)
                            return;

                        // The recording ID is the result ID as a string. A later NewID call does
                        // not change it.
                        this._sessionRecordingID = this._id.ToString();

                        SessionRecordingType sessionRecordingType;

                        // We need to determine the session recording type from the connection type.
                        if (connection.ConnectionType == ConnectionType.SSHShell || connection.ConnectionType == ConnectionType.Telnet)
                            sessionRecordingType = SessionRecordingType.TerminalPlayback;
                        else
                            sessionRecordingType = SessionRecordingType.WebM;

                        StartRecordingResult startRecordingResult;
                        if (recordingParameters == null)
                            startRecordingResult = BusinessManager.ConnectionService.ResolveSessionRecordingFileName(connection.ID.ToString(), this._sessionRecordingID, sessionRecordingType, this._sessionRecordingMode);
                        else
                        {
                            // The parameters' answer is copied into a StartRecordingResult, so
                            // both paths share the three-way check below.
                            var fileNameResult = recordingParameters.ResolveSessionRecordingFileName(connection, this._sessionRecordingID, sessionRecordingType, this._sessionRecordingMode);
                            startRecordingResult = new StartRecordingResult(fileNameResult.FileName, fileNameResult.CanStartRecording, fileNameResult.IsCancelled);
                        }
                        
                        // There are three outcomes. A cancel turns recording off and asks the
                        // caller not to open the connection. A start permission keeps the resolved
                        // file name. Anything else only turns recording off, and the connection
                        // still opens.
                        if (startRecordingResult.IsCancelled)
                        {
                            this._hasSessionRecording = false;
                            this.CancelOpenConnection = true;
                            // If the user has cancelled the starting of the connection, we do not continue.
                            return;
                        }
                        else if (startRecordingResult.CanStartRecording)
                        {
                            this._sessionRecordingFileName = startRecordingResult.FileName;
                        }
                        else
                        {
                            this._hasSessionRecording = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a session opened through the vault's web access (PVWA): the account, dashboard entry and connection component
        /// it was opened with.
        /// </summary>
        public CyberArkPVWAOpenConnectionParameter CyberArkConnectionParameter { get; set; }

        public int? ActiveTime
        {
            get { return this._activeTime; }
            set { this._activeTime = value; }
        }

        public bool CancelOpenConnection
        {
            get { return this._cancelOpenConnection; }
            set { this._cancelOpenConnection = value; }
        }

        public Connection Connection
        {
            get { return this._connection; }
            protected set { this._connection = value; }
        }

        public string ConnectionSubType
        {
            get { return this._connectionSubType; }
            protected set { this._connectionSubType = value; }
        }

        public ConnectionType ConnectionType
        {
            get { return this._connectionType; }
            protected set { this._connectionType = value; }
        }

        public Guid DataSourceID
        {
            get { return this._dataSourceID; }
            protected set { this._dataSourceID = value; }
        }

        public DefaultBoolean ForceLocalhost
        {
            get { return this._forceLocalhost; }
            set { _forceLocalhost = value; }
        }

        public bool HasCloseComment
        {
            get { return this._hasCloseComment; }
            set { this._hasCloseComment = value; }
        }

        public bool HasSessionRecording
        {
            get { return this._hasSessionRecording; }
            set { this._hasSessionRecording = value; }
        }

        public Guid ID
        {
            get { return this._id; }
            private set { _id = value; }
        }

        public virtual bool IsClosed
        {
            get
            {
                // A result with no process counts as closed from the start, because ProcessExited
                // returns true for null.
                return _isClose ? true : this.ProcessExited(this.Process);
            }
            set
            {
                // Assigning false keeps the current state, so a closed result cannot be reopened
                // this way.
                _isClose = value ? true : _isClose;
            }
        }

        /// <summary>
        /// The base result always reports false; the property is virtual so a derived result can
        /// report its own state.
        /// </summary>
        public virtual bool IsFullScreen
        {
            get 
            {
                return false;
            }
        }

        public virtual bool IsOpenedEmbedded
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsUndocked
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsUndockedFullWorkAreaScreen
        {
            get
            {
                return false;
            }
        }

        /// <summary>The parameters the session was opened with.</summary>
        public OpenConnectionParameter OpeningParameters { get; set; }

        /// <summary>The gateway and gateway session that record the session, when a gateway does.</summary>
        public Guid? RecordingDaldevelGatewayId { get; set; }

        public Guid? RecordingDaldevelGatewaySessionId { get; set; }

        /// <summary>Where the session is recorded, resolved with the recording parameters.</summary>
        public SessionRecordingTarget SessionRecordingTarget { get; set; }

        public OpenConnectionMode OpenConnectionMode
        {
            get { return this._openConnectionMode; }
            private set { this._openConnectionMode = value; }
        }

        public string OriginalConnectionID
        {
            get { return this._originalConnectionID; }
            set { this._originalConnectionID = value; }
        }

        public Process Process
        {
            get { return this._process; }
            protected set { this._process = value; }
        }

        public string RepositoryID
        {
            get { return this._repositoryID; }
            protected set { this._repositoryID = value; }
        }

        public string SessionRecordingFileName
        {
            get
            {
                return this._sessionRecordingFileName;
            }

            set
            {
                this._sessionRecordingFileName = value;
            }
        }

        public string SessionRecordingID
        {
            get
            {
                return this._sessionRecordingID;
            }

            set
            {
                this._sessionRecordingID = value;
            }
        }

        public SessionRecordingMode SessionRecordingMode
        {
            get { return this._sessionRecordingMode; }
            private set { this._sessionRecordingMode = value; }
        }

        public int VpnDynamicPort
        {
            get { return this._sshTunnelDynamicPort; }
            set { this._sshTunnelDynamicPort = value; }
        }

        /// <summary>
        /// Does nothing when there is no connection or no connection service.
        /// </summary>
        public void AfterConnect()
        {
            if (this.Connection != null && BusinessManager.ConnectionService != null)
            {
                BusinessManager.ConnectionService.AfterConnect(this.Connection);
            }
        }

        /// <summary>
        /// Delegates to the virtual DoClose, which is empty in the base class.
        /// </summary>
        public void Close()
        {
            this.DoClose();
        }

        /// <summary>
        /// Replaces only the result ID. SessionRecordingID keeps the value taken from the old ID.
        /// </summary>
        public void NewID()
        {
            this._id = Guid.NewGuid();
        }

        /// <summary>
        /// The base implementation only refreshes the cached process information; it does nothing
        /// with a null process.
        /// </summary>
        public virtual void Focus()
        {
            if(this.Process == null)
                return;

            this.Process.Refresh();
        }

        protected virtual void DoClose()
		{
		}

        protected void NotifyAfterClose()
        {
        }

        /// <summary>
        /// Returns true for a null process. Refresh is called first so that HasExited is not read
        /// from stale cached data. If HasExited throws, the result is still true, and only the
        /// first exception anywhere is logged, through the static flag.
        /// </summary>
        protected bool ProcessExited(Process process)
        {
            if (process == null)
                return true;

            process.Refresh();

            try
            {
                return process.HasExited;
            }
            catch (Exception)
            {
                if (!_closeAfterConnectCloseException)
                {
                    _closeAfterConnectCloseException = true;
                    BusinessManager.LogService.LogInfo("RoleCloseIsNotSetCorrectly");

                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Blocks on a yes/no dialog, and only a Yes answer turns recording on.
        /// </summary>
        private bool PromptForSessionRecordingConfirmation()
        {
            // We ask the user simple question about recording his session.
            return BusinessManager.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouWantToRecordYourSession) == System.Windows.Forms.DialogResult.Yes;
        }
    }
}
#pragma warning restore 1591
