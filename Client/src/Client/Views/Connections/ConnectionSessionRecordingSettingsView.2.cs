/*
 * Edits a connection's session recording settings on a GTK page: recording mode, recording target,
 * destination folder, file name and file uploading. LoadSettings fills five combo boxes from the
 * connection's Recording values, with a different set of choices when the connection is a web
 * browser connection. It then copies the text fields and caches the inherited values. Every combo
 * change writes all current choices straight back into the view's own connection and refreshes
 * control state. SaveInConnection validates the destination and file name before it commits the
 * same values into the connection it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections
{
    public partial class ConnectionSessionRecordingSettingsView : BaseConnectionSettingsView
    {
        #pragma warning disable 0649
        /// <summary>
        /// These widgets are assigned by the Gtk builder through the attribute, not by this code,
        /// which is why the never-assigned warning is suppressed around them.
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Label lblRecording;
        [Gtk.Builder.Object] private readonly Gtk.Label lblDestination;
        [Gtk.Builder.Object] private readonly Gtk.Label lblFilename;
        [Gtk.Builder.Object] private readonly Gtk.Label lblFileUploadingMode;

        [Gtk.Builder.Object] private readonly Gtk.Label lblInheritedMode;
        [Gtk.Builder.Object] private readonly Gtk.Label lblInheritedTarget;
        [Gtk.Builder.Object] private readonly Gtk.Label lblInheritedDestination;
        [Gtk.Builder.Object] private readonly Gtk.Label lblInheritedFileName;
        [Gtk.Builder.Object] private readonly Gtk.Label lblInheritedFileUploadingMode;

        [Gtk.Builder.Object] private readonly Gtk.Button butBrowseDestination;

        [Gtk.Builder.Object] private readonly Gtk.Entry txtDestination;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtFilename;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkAlwaysPromptName;

        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbMode;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbRecording;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbDestination;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbFilename;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbFileUploadingMode;

        /// <summary>
        /// The Current* properties read column 1 of these stores and unbox it to a specific enum
        /// type, so a value of any other type in that column makes the cast throw.
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeMode;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeRecording;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeDestination;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeFilename;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeFileUploadingMode;

        [Gtk.Builder.Object] private readonly Gtk.SizeGroup sgLocalRecording;
        [Gtk.Builder.Object] private readonly Gtk.SizeGroup sgRecordingTarget;
        #pragma warning restore 0649

        /// <summary>
        /// Inherited values are resolved once, at the end of LoadSettings. Combo changes do not
        /// recompute them, so they reflect the connection's state when the view was built.
        /// </summary>
        private SessionRecordingDirectoryMode inheritedSessionRecordingDestinationMode;
        private SessionRecordingFileNameMode inheritedSessionRecordingFileNameMode;
        private SessionRecordingFileUploadingMode inheritedSessionRecordingFileUploadingMode;
        private SessionRecordingMode inheritedSessionRecordingMode;
        private SessionRecordingTarget inheritedSessionRecordingTarget;

        public ConnectionSessionRecordingSettingsView(Connection connection)
            : base(connection)
        {
            // Settings load before the Changed handlers are attached. If populating a combo raised
            // Changed, OnDataChange would commit into the connection while txtDestination and
            // txtFilename are still empty, because LoadSettings fills them only after the combos,
            // and that commit would overwrite the stored Destination and CustomFileName.
            LoadSettings();
            this.cbMode.Changed += this.OnDataChange;
            this.cbRecording.Changed += this.OnDataChange;
            this.cbDestination.Changed += this.OnDataChange;
            this.cbFilename.Changed += this.OnDataChange;
            this.cbFileUploadingMode.Changed += this.OnDataChange;
            this.SetControlsState();
        }

        /// <summary>
        /// With no active row this falls back to the enum's default value rather than a named
        /// member.
        /// </summary>
        private SessionRecordingMode CurrentMode
        {
            get
            {
                if (!this.cbMode.GetActiveIter(out var item))
                {
                    return default;
                }

                return (SessionRecordingMode) this.storeMode.GetValue(item, 1);
            }
        }

        /// <summary>
        /// Unlike the mode, destination and uploading properties, this falls back to the explicit
        /// Automatic target when nothing is selected.
        /// </summary>
        private SessionRecordingTarget CurrentRecordingMode
        {
            get
            {
                if (!this.cbRecording.GetActiveIter(out var item))
                {
                    return SessionRecordingTarget.Automatic;
                }

                return (SessionRecordingTarget) this.storeRecording.GetValue(item, 1);
            }
        }

        private SessionRecordingDirectoryMode CurrentDestinationMode
        {
            get
            {
                if (!this.cbDestination.GetActiveIter(out var item))
                {
                    return default;
                }

                return (SessionRecordingDirectoryMode) this.storeDestination.GetValue(item, 1);
            }
        }
        
        /// <summary>
        /// The ConnectionName fallback means the Custom-name checks in SaveInConnection are skipped
        /// while no row is active.
        /// </summary>
        private SessionRecordingFileNameMode CurrentFileNameMode
        {
            get
            {
                if (!this.cbFilename.GetActiveIter(out var item))
                {
                    return SessionRecordingFileNameMode.ConnectionName;
                }

                return (SessionRecordingFileNameMode) this.storeFilename.GetValue(item, 1);
            }
        }

        private SessionRecordingFileUploadingMode CurrentFileUploadingMode
        {
            get
            {
                if (!this.cbFileUploadingMode.GetActiveIter(out var item))
                {
                    return default;
                }

                return (SessionRecordingFileUploadingMode) this.storeFileUploadingMode.GetValue(item, 1);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, returning false before
        /// anything is written, so the target connection is only changed when every check passes.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (this.CurrentDestinationMode == SessionRecordingDirectoryMode.CustomPath && string.IsNullOrEmpty(this.txtDestination.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheRecordingPathIsRequired);
                return false;
            }

            if (this.CurrentDestinationMode == SessionRecordingDirectoryMode.CustomPath)
            {
                // This check runs only for CustomPath. It is the one failure reported through
                // UIManager together with the entry, rather than through UIService with the
                // message alone.
                if (this.txtDestination.Text.Any(s => Path.GetInvalidPathChars().Contains(s)))
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheRecordingPathContainsIllegalCharacters, this.txtDestination);
                    return false;
                }
            }

            // A ticked prompt box lets an empty custom name through, since the name will be asked
            // for later. A non-empty name is still checked for illegal characters below, even with
            // the box ticked.
            if (this.CurrentFileNameMode == SessionRecordingFileNameMode.Custom && string.IsNullOrEmpty(this.txtFilename.Text) && !this.chkAlwaysPromptName.Active)
            {
                UIService.ShowValidationMessage(MsgResources.TheRecordingFileNameIsRequired);
                return false;
            }

            if (this.CurrentFileNameMode == SessionRecordingFileNameMode.Custom)
            {
                // For example, "rec/1" fails because '/' is in Path.GetInvalidFileNameChars on
                // every platform. An empty name passes, because Any over an empty string is false.
                if (this.txtFilename.Text.Any(s => Path.GetInvalidFileNameChars().Contains(s)))
                {
                    UIService.ShowValidationMessage(MsgResources.TheRecordingFileNameContainsIllegalCharacters);
                    return false;
                }
            }

            this.CommitIntoConnection(connectionToSave);

            return true;
        }

        /// <summary>
        /// Every field is written whatever the selected modes are. A destination or file name typed
        /// while another mode is active is therefore stored too and reappears if the user switches
        /// back to the custom modes.
        /// </summary>
        private void CommitIntoConnection(Connection connectionToSave)
        {
            connectionToSave.Recording.Mode = this.CurrentMode;
            connectionToSave.Recording.SessionRecordingTarget = this.CurrentRecordingMode;
            connectionToSave.Recording.DirectoryMode = this.CurrentDestinationMode;
            connectionToSave.Recording.Destination = this.txtDestination.Text;
            connectionToSave.Recording.FileNameMode = this.CurrentFileNameMode;
            connectionToSave.Recording.CustomFileName = this.txtFilename.Text;
            connectionToSave.Recording.CustomPromptForName = this.chkAlwaysPromptName.Active;
            connectionToSave.Recording.FileUploadingMode = this.CurrentFileUploadingMode;
        }

        private void LoadSettings()
        {
            // Localhost is always offered as a recording target.
            var recordingOptions = new List<SessionRecordingTarget> { SessionRecordingTarget.Localhost };

            // WebBrowser is added when any one of these holds: the data source lacks
            // recording-server support, the recording server is disabled in the data source
            // settings, the data source is not an RDMSConnectionDataSource, or the connection is
            // private. Otherwise only Localhost remains in the list at this point.
            if (!ConnectionManager.DataSource.SupportRecordingServer ||
                !ConnectionManager.DataSourceSettings.RecordingServerEnabled ||
                !(ConnectionManager.DataSource is RDMSConnectionDataSource) || this.Connection.IsPrivate)
            {
                recordingOptions.Add(SessionRecordingTarget.WebBrowser);
            }

            // For web browser connections, Root is a plain option (added to the target list here
            // and listed directly for the other combos). Inherit is labelled as the default,
            // followed by a fixed value in parentheses.
            if (this.Connection.ConnectionType == ConnectionType.WebBrowser)
            {
                recordingOptions.Add(SessionRecordingTarget.Root);

                // Each predicate compares a candidate value with the value currently stored on the
                // connection.
                this.cbMode.PopulateLocalized(value => value == this.Connection.Recording.Mode,
                    new[]
                    {
                        SessionRecordingMode.No,
                        SessionRecordingMode.Root,
                    },
                    new Dictionary<SessionRecordingMode, string>
                    {
                        { SessionRecordingMode.Inherit, UIResources.lblDefault + @" (" + SessionRecordingMode.Yes.GetEnumText() + ")" },
                    });
                this.cbDestination.PopulateLocalized(value => value == this.Connection.Recording.DirectoryMode, new[]
                {
                    SessionRecordingDirectoryMode.ActiveMacro,
                    SessionRecordingDirectoryMode.Root,
                });
                this.cbFilename.PopulateLocalized(value => value == this.Connection.Recording.FileNameMode, new[]
                {
                    SessionRecordingFileNameMode.Root,
                });
                this.cbRecording.PopulateLocalized(value => value == this.Connection.Recording.SessionRecordingTarget,
                    recordingOptions.ToArray(),
                    new Dictionary<SessionRecordingTarget, string>
                    {
                        { SessionRecordingTarget.Inherit, UIResources.lblDefault + @" (" + SessionRecordingTarget.Automatic.GetEnumText() + ")" },
                    });
                this.cbFileUploadingMode.PopulateLocalized(value => value == this.Connection.Recording.FileUploadingMode,
                    new[]
                    {
                        SessionRecordingFileUploadingMode.Never,
                        SessionRecordingFileUploadingMode.Root,
                    },
                    new Dictionary<SessionRecordingFileUploadingMode, string>
                    {
                        { SessionRecordingFileUploadingMode.Inherit, UIResources.lblDefault + @" (" + SessionRecordingFileUploadingMode.Always.GetEnumText() + ")" },
                    });
            }
            else
            {
                // For other connection types, Root gets a custom label showing the root
                // connection's current value, and Inherit gets a fixed label. The ?. keeps a
                // missing root connection from being dereferenced, and ?? "" keeps a null enum
                // text from becoming a null label.
                this.cbMode.PopulateLocalized(value => value == this.Connection.Recording.Mode,
                    new[]
                    {
                        SessionRecordingMode.No,
                    },
                    new Dictionary<SessionRecordingMode, string>
                    {
                        { SessionRecordingMode.Inherit, SessionRecordingMode.No.GetEnumText() ?? "" },
                        { SessionRecordingMode.Root, UIResources.lblRoot +  $@" ({(RootConnectionManager.RootConnection?.Recording.Mode).GetEnumText()})" },
                    });
                // Unlike the other combos, the file name combo receives null instead of a value
                // array, so only the Inherit and Root label overrides are supplied here.
                this.cbFilename.PopulateLocalized(value => value == this.Connection.Recording.FileNameMode, null,
                    new Dictionary<SessionRecordingFileNameMode, string>
                    {
                        { SessionRecordingFileNameMode.Inherit, UIResources.lblInherited ?? "" },
                        { SessionRecordingFileNameMode.Root, UIResources.lblRoot +  $@" ({(RootConnectionManager.RootConnection?.Recording.FileNameMode).GetEnumText()})" },
                    });
                this.cbDestination.PopulateLocalized(value => value == this.Connection.Recording.DirectoryMode,
                    new[]
                    {
                        SessionRecordingDirectoryMode.ActiveMacro,
                    },
                    new Dictionary<SessionRecordingDirectoryMode, string>
                    {
                        { SessionRecordingDirectoryMode.Inherit, SessionRecordingDirectoryMode.ActiveMacro.GetEnumText() ?? "" },
                        { SessionRecordingDirectoryMode.Root, UIResources.lblRoot +  $@" ({(RootConnectionManager.RootConnection?.Recording.DirectoryMode).GetEnumText()})" },
                    });
                // The target combo reuses recordingOptions from above, so WebBrowser appears here
                // only under the data source conditions checked earlier.
                this.cbRecording.PopulateLocalized(value => value == this.Connection.Recording.SessionRecordingTarget,
                    recordingOptions.ToArray(),
                    new Dictionary<SessionRecordingTarget, string>
                    {
                        { SessionRecordingTarget.Inherit, SessionRecordingTarget.Localhost.GetEnumText() ?? "" },
                        { SessionRecordingTarget.Root, UIResources.lblRoot +  $@" ({(RootConnectionManager.RootConnection?.Recording.SessionRecordingTarget).GetEnumText()})" },
                    });
                this.cbFileUploadingMode.PopulateLocalized(value => value == this.Connection.Recording.FileUploadingMode,
                    new[]
                    {
                        SessionRecordingFileUploadingMode.Never,
                    },
                    new Dictionary<SessionRecordingFileUploadingMode, string>
                    {
                        { SessionRecordingFileUploadingMode.Inherit, SessionRecordingFileUploadingMode.Never.GetEnumText() ?? "" },
                        { SessionRecordingFileUploadingMode.Root, UIResources.lblRoot +  $@" ({(RootConnectionManager.RootConnection?.Recording.FileUploadingMode).GetEnumText()})" },
                    });
            }

            // The text fields and check box are copied as stored, whatever the selected modes are.
            this.txtDestination.Text = this.Connection.Recording.Destination;
            this.txtFilename.Text = this.Connection.Recording.CustomFileName;
            this.chkAlwaysPromptName.Active = this.Connection.Recording.CustomPromptForName;

            // SessionRecordingManager resolves each inherited value from this.Connection. They are
            // cached here for RefreshInheritedLabels.
            this.inheritedSessionRecordingTarget = SessionRecordingManager.GetInheritedRecordingTarget(this.Connection);
            this.inheritedSessionRecordingMode = SessionRecordingManager.GetInheritedRecordingMode(this.Connection);
            this.inheritedSessionRecordingFileNameMode = SessionRecordingManager.GetInheritedFileNameMode(this.Connection);
            this.inheritedSessionRecordingDestinationMode = SessionRecordingManager.GetInheritedDestinationMode(this.Connection);
            this.inheritedSessionRecordingFileUploadingMode = SessionRecordingManager.GetInheritedFileUploadingMode(this.Connection);
        }

        /// <summary>
        /// Shows the inherited values cached by LoadSettings as their enum display text. Calling it
        /// before LoadSettings has run would show the enum defaults.
        /// </summary>
        private void RefreshInheritedLabels()
        {
            this.lblInheritedDestination.Text = inheritedSessionRecordingDestinationMode.GetEnumText();
            this.lblInheritedFileName.Text = inheritedSessionRecordingFileNameMode.GetEnumText();
            this.lblInheritedTarget.Text = inheritedSessionRecordingTarget.GetEnumText();
            this.lblInheritedMode.Text = inheritedSessionRecordingMode.GetEnumText();
            this.lblInheritedFileUploadingMode.Text = inheritedSessionRecordingFileUploadingMode.GetEnumText();
        }

        /// <summary>
        /// Writes the current selections into this view's connection with no validation, so that
        /// connection can temporarily hold an empty custom path or name. Committing runs before
        /// SetControlsState, so the state update sees the values just written.
        /// </summary>
        private void OnDataChange(object sender, EventArgs args)
        {
            CommitIntoConnection(this.Connection);
            this.SetControlsState();
        }

        private void OnBrowseDestination(object sender, EventArgs args)
        {
            // Opens a folder picker that starts at the current destination, or at no folder when
            // the entry is empty, and writes the chosen path into the entry. The new text reaches
            // the connection only at the next commit, through a combo change or a save.
            UIManager.ShowSelectFolder(s =>
            {
                this.txtDestination.Text = s;
            }, string.IsNullOrEmpty(this.txtDestination.Text) ? null : this.txtDestination.Text);
        }
    }
}
