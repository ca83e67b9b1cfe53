/*
 * Edits how one connection records its sessions: recording mode, target, destination folder, file
 * name and upload mode. The constructor fills the combos and text inputs from the connection's
 * Recording settings, and only then hooks the combo change handlers. After that, each combo pick
 * is written straight into the edited Connection, and which controls are enabled is refreshed.
 * SaveInConnection checks the custom destination and file name text before copying every value
 * into the connection being saved. Users without edit rights get a disabled page, and their saves
 * pass without writing anything.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Client.Views.Connections;

public partial class ConnectionSessionRecordingSettingsView : BaseConnectionSettingsView
{
    /// <summary>
    /// Bound by name from the builder UI. Each combo's choices live in its ListStore, and the
    /// Current* properties read the enum value from column 1 of the active row.
    /// </summary>
    [Builder.Object] private readonly Label lblRecording;
    [Builder.Object] private readonly Label lblDestination;
    [Builder.Object] private readonly Label lblFilename;
    [Builder.Object] private readonly Label lblFileUploadingMode;
    [Builder.Object] private readonly Label lblInheritedMode;
    [Builder.Object] private readonly Label lblInheritedTarget;
    [Builder.Object] private readonly Label lblInheritedDestination;
    [Builder.Object] private readonly Label lblInheritedFileName;
    [Builder.Object] private readonly Label lblInheritedFileUploadingMode;
    [Builder.Object] private readonly Button butBrowseDestination;
    [Builder.Object] private readonly Entry txtDestination;
    [Builder.Object] private readonly Entry txtFilename;
    [Builder.Object] private readonly CheckButton chkAlwaysPromptName;
    [Builder.Object] private readonly ComboBox cbMode;
    [Builder.Object] private readonly ComboBox cbRecording;
    [Builder.Object] private readonly ComboBox cbDestination;
    [Builder.Object] private readonly ComboBox cbFilename;
    [Builder.Object] private readonly ComboBox cbFileUploadingMode;
    [Builder.Object] private readonly ListStore storeMode;
    [Builder.Object] private readonly ListStore storeRecording;
    [Builder.Object] private readonly ListStore storeDestination;
    [Builder.Object] private readonly ListStore storeFilename;
    [Builder.Object] private readonly ListStore storeFileUploadingMode;
    [Builder.Object] private readonly SizeGroup sgLocalRecording;
    [Builder.Object] private readonly SizeGroup sgRecordingTarget;
    
    /// <summary>
    /// Resolved once in LoadSettings and never recomputed, so RefreshInheritedLabels shows the same
    /// values on every refresh.
    /// </summary>
    private SessionRecordingDirectoryMode inheritedSessionRecordingDestinationMode;
    private SessionRecordingFileNameMode inheritedSessionRecordingFileNameMode;
    private SessionRecordingFileUploadingMode inheritedSessionRecordingFileUploadingMode;
    private SessionRecordingMode inheritedSessionRecordingMode;
    private SessionRecordingTarget inheritedSessionRecordingTarget;
    
    public ConnectionSessionRecordingSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
    {
        // Filling the page comes before hooking Changed. If populating a combo raised Changed,
        // OnDataChange would commit the still-empty text entries into Connection.Recording before
        // they were loaded.
        LoadSettings();

        cbMode.Changed += OnDataChange;
        cbRecording.Changed += OnDataChange;
        cbDestination.Changed += OnDataChange;
        cbFilename.Changed += OnDataChange;
        cbFileUploadingMode.Changed += OnDataChange;
        
        SetControlsState();
    }

    /// <summary>
    /// Needs both a context that allows editing and a role allowed to edit this connection's
    /// recording configuration. If either is false, the whole page is disabled and nothing is
    /// committed.
    /// </summary>
    private bool CanEdit => Engine.Context.AllowEdit && Engine.Role.CanEditSessionRecordingConfiguration(Connection);
    /// <summary>
    /// With no active row, each property falls back to a fixed value. For example, an unselected
    /// cbRecording reads as Local and an unselected cbFilename reads as Disabled, not Inherited.
    /// </summary>
    private SessionRecordingMode CurrentMode => cbMode.GetActiveIter(out TreeIter iter) ? (SessionRecordingMode)storeMode.GetValue(iter, 1) : SessionRecordingMode.Inherited;
    private SessionRecordingTarget CurrentRecordingMode => cbRecording.GetActiveIter(out TreeIter iter) ? (SessionRecordingTarget)storeRecording.GetValue(iter, 1) : SessionRecordingTarget.Local;
    private SessionRecordingDirectoryMode CurrentDestinationMode => cbDestination.GetActiveIter(out TreeIter iter) ? (SessionRecordingDirectoryMode)storeDestination.GetValue(iter, 1) : SessionRecordingDirectoryMode.Inherited;
    private SessionRecordingFileNameMode CurrentFileNameMode => cbFilename.GetActiveIter(out TreeIter iter) ? (SessionRecordingFileNameMode)storeFilename.GetValue(iter, 1) : SessionRecordingFileNameMode.Disabled;
    private SessionRecordingFileUploadingMode CurrentFileUploadingMode => cbFileUploadingMode.GetActiveIter(out TreeIter iter) ? (SessionRecordingFileUploadingMode)storeFileUploadingMode.GetValue(iter, 1) : SessionRecordingFileUploadingMode.Inherited;

    /// <summary>
    /// Returns false to stop the save after showing a validation message. Returns true when the
    /// values were committed, or when the user may not edit and nothing was written.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        // A read-only user must not block saving the rest of the connection, so this reports
        // success without validating.
        if (!CanEdit)
        {
            return true;
        }
        
        // Text is checked only in the custom modes, because the entries are disabled otherwise and
        // their content is not used for the path.
        if (CurrentDestinationMode == SessionRecordingDirectoryMode.UseCustomParameters && string.IsNullOrEmpty(txtDestination.Text))
        {
            UIService.ShowValidationMessage(MsgResources.TheRecordingPathIsRequired);
            return false;
        }

        // Checks every character against the platform's invalid path characters. The message is
        // shown with txtDestination passed along, unlike the other checks.
        if (CurrentDestinationMode == SessionRecordingDirectoryMode.UseCustomParameters && txtDestination.Text.Any(s => System.IO.Path.GetInvalidPathChars().Contains(s)))
        {
            UIManager.ShowValidationErrorMessage(MsgResources.TheRecordingPathContainsIllegalCharacters, txtDestination);
            return false;
        }

        // An empty name is allowed when "always prompt" is checked, since the name is then asked
        // for instead of taken from this field.
        if (CurrentFileNameMode == SessionRecordingFileNameMode.UseCustomParameters && string.IsNullOrEmpty(txtFilename.Text) && !chkAlwaysPromptName.Active)
        {
            UIService.ShowValidationMessage(MsgResources.TheRecordingFileNameIsRequired);
            return false;
        }
        
        // Uses the stricter invalid file name set. For example, "rec/1" passes as a destination
        // path but is rejected here, because '/' is not allowed in a file name.
        if (CurrentFileNameMode == SessionRecordingFileNameMode.UseCustomParameters && txtFilename.Text.Any(s => System.IO.Path.GetInvalidFileNameChars().Contains(s)))
        {
            UIService.ShowValidationMessage(MsgResources.TheRecordingFileNameContainsIllegalCharacters);
            return false;
        }
        
        CommitIntoConnection(connectionToSave);
        return true;
    }

    /// <summary>
    /// Called both from SaveInConnection with the connection being saved and from OnDataChange with
    /// the live Connection. That is why it repeats the CanEdit guard itself.
    /// </summary>
    private void CommitIntoConnection(Connection connectionToSave)
    {
        if (!CanEdit)
        {
            return;
        }
        
        // Every value is copied whatever the modes are. Destination and file name text are kept
        // even when their mode is not custom, so switching back restores them.
        connectionToSave.Recording.Mode = CurrentMode;
        connectionToSave.Recording.SessionRecordingTarget = CurrentRecordingMode;
        connectionToSave.Recording.DirectoryMode = CurrentDestinationMode;
        connectionToSave.Recording.Destination = txtDestination.Text;
        connectionToSave.Recording.FileNameMode = CurrentFileNameMode;
        connectionToSave.Recording.CustomFileName = txtFilename.Text;
        connectionToSave.Recording.CustomPromptForName = chkAlwaysPromptName.Active;
        connectionToSave.Recording.FileUploadingMode = CurrentFileUploadingMode;
    }

    private void LoadSettings()
    {
        // Holds the enum values handed to cbRecording. It always starts with Default.
        var targets = new List<SessionRecordingTarget>();
        targets.Add(SessionRecordingTarget.Default);

        // RemoteServer is added when any of these checks fails: source support, the
        // recording-server setting, the data source type, or the connection not being private.
        if (!ConnectionManager.DataSource.SupportRecordingServer || !ConnectionManager.DataSourceSettings.RecordingServerEnabled || !(ConnectionManager.DataSource is RDMSConnectionDataSource) || Connection.IsPrivate)
        {
            targets.Add(SessionRecordingTarget.RemoteServer);
        }

        // SSH shells add Root to every combo's value array. Their Inherited entry is labelled
        // Default with a named mode in brackets.
        if (Connection.ConnectionType == ConnectionType.SSHShell)
        {
            targets.Add(SessionRecordingTarget.Root);
            
            // The lambda marks as active the entry that equals the connection's stored value.
            cbMode.PopulateLocalized(value => value == Connection.Recording.Mode, new[]{SessionRecordingMode.Default, SessionRecordingMode.Root}, new Dictionary<SessionRecordingMode, string>()
            {
                {SessionRecordingMode.Inherited, UIResources.lblDefault + " (" + LocalizationManager.GetEnumText(SessionRecordingMode.RemoteServer) + ")"},
            });
            
            cbDestination.PopulateLocalized(value => value == Connection.Recording.DirectoryMode, new[]{SessionRecordingDirectoryMode.Default, SessionRecordingDirectoryMode.Root});
            
            cbFilename.PopulateLocalized(value => value == Connection.Recording.FileNameMode, new[]{SessionRecordingFileNameMode.Root});

            cbRecording.PopulateLocalized(value => value == Connection.Recording.SessionRecordingTarget, targets.ToArray(), new Dictionary<SessionRecordingTarget, string>()
            {
                {SessionRecordingTarget.Inherited, UIResources.lblDefault + " (" + LocalizationManager.GetEnumText(SessionRecordingTarget.Local) + ")"},
            });
            
            cbFileUploadingMode.PopulateLocalized(value => value == Connection.Recording.FileUploadingMode, new[]{SessionRecordingFileUploadingMode.Default, SessionRecordingFileUploadingMode.Root}, new Dictionary<SessionRecordingFileUploadingMode, string>()
            {
                {SessionRecordingFileUploadingMode.Inherited, UIResources.lblDefault + " (" + LocalizationManager.GetEnumText(SessionRecordingFileUploadingMode.Client) + ")"},
            });
        }
        else
        {
            // Other connection types label Inherited with the Default text and Root with the root
            // connection's current value in brackets. When there is no root connection,
            // GetEnumText receives null.
            cbMode.PopulateLocalized(value => value == Connection.Recording.Mode, new[] { SessionRecordingMode.Default }, 
                new Dictionary<SessionRecordingMode, string>()
                {
                    { SessionRecordingMode.Inherited, LocalizationManager.GetEnumText(SessionRecordingMode.Default) ?? "" },
                    { SessionRecordingMode.Root, UIResources.lblRoot + " (" + LocalizationManager.GetEnumText(Engine.RootConnection?.Recording.Mode) + ")" }
                });
            
            // The file name combo gets no value array here, only the label overrides.
            cbFilename.PopulateLocalized(value => value == Connection.Recording.FileNameMode, null, 
                new Dictionary<SessionRecordingFileNameMode, string>()
                {
                    { SessionRecordingFileNameMode.Inherited, UIResources.lblInherited ?? "" },
                    { SessionRecordingFileNameMode.Root, UIResources.lblRoot + " (" + LocalizationManager.GetEnumText(Engine.RootConnection?.Recording.FileNameMode) + ")" }
                });

            cbDestination.PopulateLocalized(value => value == Connection.Recording.DirectoryMode, new[] { SessionRecordingDirectoryMode.Default }, 
                new Dictionary<SessionRecordingDirectoryMode, string>()
                {
                    { SessionRecordingDirectoryMode.Inherited, LocalizationManager.GetEnumText(SessionRecordingDirectoryMode.Default) ?? "" },
                    { SessionRecordingDirectoryMode.Root, UIResources.lblRoot + " (" + LocalizationManager.GetEnumText(Engine.RootConnection?.Recording.DirectoryMode) + ")" }
                });

            cbRecording.PopulateLocalized(value => value == Connection.Recording.SessionRecordingTarget, targets.ToArray(), 
                new Dictionary<SessionRecordingTarget, string>()
                {
                    { SessionRecordingTarget.Inherited, LocalizationManager.GetEnumText(SessionRecordingTarget.Default) ?? "" },
                    { SessionRecordingTarget.Root, UIResources.lblRoot + " (" + LocalizationManager.GetEnumText(Engine.RootConnection?.Recording.SessionRecordingTarget) + ")" }
                });
            
            cbFileUploadingMode.PopulateLocalized(value => value == Connection.Recording.FileUploadingMode, new[]{SessionRecordingFileUploadingMode.Default}, 
                new Dictionary<SessionRecordingFileUploadingMode, string>()
                {
                    { SessionRecordingFileUploadingMode.Inherited, LocalizationManager.GetEnumText(SessionRecordingFileUploadingMode.Default) ?? "" },
                    { SessionRecordingFileUploadingMode.Root, UIResources.lblRoot + " (" + LocalizationManager.GetEnumText(Engine.RootConnection?.Recording.FileUploadingMode) + ")" }
                });
        }
        
        // Text inputs are loaded after the combos. They keep their values even when their mode is
        // not custom.
        txtDestination.Text = Connection.Recording.Destination;
        txtFilename.Text = Connection.Recording.CustomFileName;
        chkAlwaysPromptName.Active = Connection.Recording.CustomPromptForName;

        // Each inherited value is computed from the engine and this connection, then shown in the
        // lblInherited* labels.
        inheritedSessionRecordingTarget = SessionRecordingManager.GetInheritedRecordingTarget(Engine, Connection);
        inheritedSessionRecordingMode = SessionRecordingManager.GetInheritedRecordingMode(Engine, Connection);
        inheritedSessionRecordingFileNameMode = SessionRecordingManager.GetInheritedFileNameMode(Engine, Connection);
        inheritedSessionRecordingDestinationMode = SessionRecordingManager.GetInheritedDestinationMode(Engine, Connection);
        inheritedSessionRecordingFileUploadingMode = SessionRecordingManager.GetInheritedFileUploadingMode(Engine, Connection);
    }

    /// <summary>
    /// Shows the inherited values, leaves the page editable only for a user who may edit it, and
    /// enables the path and name inputs only for their custom modes.
    /// </summary>
    private void SetControlsState()
    {
        RefreshInheritedLabels();
        // Sensitivity on the view itself covers all child controls, so a read-only user sees the
        // values but cannot change any of them.
        Sensitive = CanEdit;

        // The browse button follows the destination entry, because picking a folder only makes
        // sense when a custom path is used.
        var customDestination = CurrentDestinationMode == SessionRecordingDirectoryMode.UseCustomParameters;
        txtDestination.Sensitive = customDestination;
        butBrowseDestination.Sensitive = customDestination;

        var customFileName = CurrentFileNameMode == SessionRecordingFileNameMode.UseCustomParameters;
        txtFilename.Sensitive = customFileName;
        chkAlwaysPromptName.Sensitive = customFileName;
    }

    /// <summary>
    /// Converts each inherited enum to its localized text for the matching label.
    /// </summary>
    private void RefreshInheritedLabels()
    {
        lblInheritedDestination.Text = LocalizationManager.GetEnumText(inheritedSessionRecordingDestinationMode);
        lblInheritedFileName.Text = LocalizationManager.GetEnumText(inheritedSessionRecordingFileNameMode);
        lblInheritedTarget.Text = LocalizationManager.GetEnumText(inheritedSessionRecordingTarget);
        lblInheritedMode.Text = LocalizationManager.GetEnumText(inheritedSessionRecordingMode);
        lblInheritedFileUploadingMode.Text = LocalizationManager.GetEnumText(inheritedSessionRecordingFileUploadingMode);
    }

    /// <summary>
    /// Only combo changes land here, so text and checkbox edits reach the connection only through
    /// SaveInConnection or the next combo change.
    /// </summary>
    private void OnDataChange(object sender, EventArgs args)
    {
        CommitIntoConnection(Connection);
        SetControlsState();
    }

    private void OnBrowseDestination(object sender, EventArgs args)
    {
        // Opens the folder picker at the current path, or with null when the entry is empty. The
        // chosen folder replaces the entry text, and nothing is committed until a combo change or
        // save.
        UIManager.ShowSelectFolder(s =>
        {
            txtDestination.Text = s;
        }, string.IsNullOrEmpty(txtDestination.Text) ? null : txtDestination.Text);
    }
}
