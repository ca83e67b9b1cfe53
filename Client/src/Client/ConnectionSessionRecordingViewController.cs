/*
 * Edits a connection's session recording settings in a dialog backed by ConnectionModel.Recording.
 * AwakeFromNib first marks the recording model as root or group from the connection type and then
 * runs the base setup. It then derives the custom-destination and custom-file-name flags from the
 * stored mode values. Two key-value observers keep the bindable showRecordingOptions and
 * isRemoteRecording flags current as DirectoryMode and Target change. OnBeforeOKClick keeps the
 * dialog open while a custom path or file name is selected but left blank.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;

namespace Client
{
    [Register("ConnectionSessionRecordingViewController")]
    public class ConnectionSessionRecordingViewController : ConnectionModelViewController
    {
        /// <summary>
        /// Only the Connection constructor sets this; the handle and coder constructors leave it
        /// null, yet AwakeFromNib reads its ConnectionType.
        /// </summary>
        private readonly Connection _connection;
        private bool _showRecordingOptions;
        private bool _isRemoteRecording;

        public ConnectionSessionRecordingViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionSessionRecordingViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionSessionRecordingViewController(Connection connection) : base("ConnectionSessionRecordingView")
        {
            _connection = connection;
        }

        public new ConnectionSessionRecordingView View => (ConnectionSessionRecordingView)base.View;

        [Export("isDPS")]
        bool IsDPS => DataSourceManager.DataSource.DataSourceType == DataSourceType.DPS;

        /// <summary>
        /// The setter sends WillChangeValue and DidChangeValue so anything bound to
        /// "showRecordingOptions" sees each assignment.
        /// </summary>
        [Export("showRecordingOptions")]
        private bool ShowRecordingOptions
        {
            get => _showRecordingOptions;
            set
            {
                WillChangeValue("showRecordingOptions");
                _showRecordingOptions = value;
                DidChangeValue("showRecordingOptions");
            }
        }

        [Export("isRemoteRecording")]
        private bool IsRemoteRecording
        {
            get => _isRemoteRecording;
            set
            {
                WillChangeValue("isRemoteRecording");
                _isRemoteRecording = value;
                DidChangeValue("isRemoteRecording");
            }
        }

        public override void AwakeFromNib()
        {
            // IsRoot is true only for MetaInformation connections and IsGroup only for Group
            // connections; both are assigned before base.AwakeFromNib runs.
            ConnectionModel.Recording.IsRoot = _connection.ConnectionType == ConnectionType.MetaInformation;
            ConnectionModel.Recording.IsGroup = _connection.ConnectionType == ConnectionType.Group;

            base.AwakeFromNib();

            // A null DirectoryMode makes the left side null, which never equals the enum value, so
            // IsCustomDestination becomes false; the same holds for FileNameMode below.
            ConnectionModel.Recording.IsCustomDestination = ConnectionModel.Recording.DirectoryMode?.Value == (int) SessionRecordingDirectoryMode.UserCustomPath;
            ConnectionModel.Recording.IsCustomFileName = ConnectionModel.Recording.FileNameMode?.Value == (int) SessionRecordingFileNameMode.Custom;

            // With the Initial option, the handler runs once when it is registered and again on
            // every later DirectoryMode change.
            ObservingHandler.StartObserving(ConnectionModel.Recording, nameof(ConnectionModel.Recording.DirectoryMode), NSKeyValueObservingOptions.Initial, (keyPath, ofObject, change) =>
            {
                // && binds tighter than ||, so this is true for an EnforcedByGroup mode, for a
                // MetaInformation connection, or for a Group connection whose inherit-group
                // property is RequiredByGroup; a Group with no such property falls back to
                // RequiredByGroup through ??, which also gives true.
                ShowRecordingOptions = SessionRecordingManager.ResolveSessionRecordingMode(ConnectionModel.Connection) == SessionRecordingMode.EnforcedByGroup || ConnectionModel.Connection?.ConnectionType == ConnectionType.Group && ((int?)ConnectionModel.Connection?.CustomPropertyValue(false, SessionRecordingManager.CustomPropertySessionRecordingInheritGroup) ?? (int)SessionRecordingGroupMode.RequiredByGroup) == (int)SessionRecordingGroupMode.RequiredByGroup || ConnectionModel.Connection?.ConnectionType == ConnectionType.MetaInformation;
            });

            ObservingHandler.StartObserving(ConnectionModel.Recording, nameof(ConnectionModel.Recording.Target), NSKeyValueObservingOptions.Initial, (keyPath, ofObject, change) =>
            {
                // Both conditions must hold: if the target resolves to RemoteDesktopGateway but
                // the data source lacks recording server support, the result is false.
                IsRemoteRecording = SessionRecordingManager.ResolveSessionRecordingTarget(ConnectionModel.Connection) == SessionRecordingTarget.RemoteDesktopGateway && DataSourceManager.DataSource.SupportRecordingServer;
            });

            // Recomputes the same two values the observers produce, so both flags are assigned
            // once more after the observers are registered.
            ShowRecordingOptions = SessionRecordingManager.ResolveSessionRecordingMode(ConnectionModel.Connection) == SessionRecordingMode.EnforcedByGroup || ConnectionModel.Connection?.ConnectionType == ConnectionType.Group && ((int?)ConnectionModel.Connection?.CustomPropertyValue(false, SessionRecordingManager.CustomPropertySessionRecordingInheritGroup) ?? (int)SessionRecordingGroupMode.RequiredByGroup) == (int)SessionRecordingGroupMode.RequiredByGroup || ConnectionModel.Connection?.ConnectionType == ConnectionType.MetaInformation;
            IsRemoteRecording = SessionRecordingManager.ResolveSessionRecordingTarget(ConnectionModel.Connection) == SessionRecordingTarget.RemoteDesktopGateway && DataSourceManager.DataSource.SupportRecordingServer;
        }

        public override bool OnBeforeOKClick()
        {
            // Returning false from here keeps the dialog open, so the base checks run first and
            // can veto before the recording fields are checked.
            if (!base.OnBeforeOKClick())
                return false;

            if (ConnectionModel.Recording.IsCustomDestination)
            {
                // The destination is checked only in custom-destination mode; whitespace-only text
                // counts as missing.
                if (String.IsNullOrWhiteSpace(ConnectionModel.Recording.Destination))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheRecordingPathIsRequired);
                    return false;
                }
            }

            if (ConnectionModel.Recording.IsCustomFileName)
            {
                // The file name is checked only in custom-file-name mode, and this check runs
                // after the destination check, so at most one message appears per click.
                if (String.IsNullOrWhiteSpace(ConnectionModel.Recording.CustomFileName))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheRecordingFileNameIsRequired);
                    return false;
                }
            }

            return true;
        }

        private void UnhandleUIElements()
        {
        }
    }
}
