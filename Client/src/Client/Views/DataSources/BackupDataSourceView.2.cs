/*
 * Edits a connection data source's backup settings in a GTK notebook. LoadDataSource copies the
 * source's stored values into the controls, the user changes them, and SaveDataSource writes them
 * back. The mode selected in cbBackupMode drives most behaviour: SetControlStates shows the file
 * or online panel, and MasterKey reads and writes a different entry per mode. loadedDataSource,
 * migration and backupConfirmed are set at load time and read by saving, validation and the
 * migrate button. ValidateDataSource saves into a throwaway source so it can check the choices
 * without changing the loaded one, and it may prompt when no backup is configured.
 */
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Client.Views.DataSources;

public class BackupDataSourceView : CustomNotebook
{
    #pragma warning disable 649, 169
    [Builder.Object] private readonly Gtk.ListStore backupStore;
    [Builder.Object] private readonly Gtk.ComboBox cbBackupMode;
    [Builder.Object] private readonly Gtk.Stack stackBackup;
    [Builder.Object] private readonly Gtk.Entry txtFolder;
    [Builder.Object] private readonly Gtk.Entry txtFilename;
    [Builder.Object] private readonly Gtk.Entry txtBackupName;
    [Builder.Object] private readonly Gtk.Button butFolder;
    [Builder.Object] private readonly Gtk.Button butFilename;
    [Builder.Object] private readonly Gtk.Button butMasterKeyView;
    [Builder.Object] private readonly Gtk.Button butVariables;
    [Builder.Object] private readonly Gtk.Button butBackupName;
    [Builder.Object] private readonly Gtk.Button butMigrate;
    [Builder.Object] private readonly Gtk.LinkButton lnkOnlineBackup;
    [Builder.Object] private readonly Gtk.Label lblExportFileVersion;
    [Builder.Object] private readonly Gtk.ComboBox cbExportFileVersion;
    [Builder.Object] private readonly Gtk.ListStore storeExportFileVersion;
    [Builder.Object] private readonly Gtk.SpinButton sbInterval;
    [Builder.Object] private readonly Gtk.ComboBox cbTimeMode;
    [Builder.Object] private readonly Gtk.CheckButton chkOnEntryEdited;
    [Builder.Object] private readonly Gtk.CheckButton chkOnDataSourceChanged;
    [Builder.Object] private readonly Gtk.CheckButton chkBackupInterval;
    [Builder.Object] private readonly Gtk.CheckButton chkOnApplicationClose;
    [Builder.Object] private readonly Gtk.Box boxTriggers;
    
    [Builder.Object] private readonly Gtk.Box boxDaldevelAccount;
    [Builder.Object] private readonly Gtk.Button butLogout;
    [Builder.Object] private readonly Gtk.Button butLogin;
    [Builder.Object] private readonly Gtk.LinkButton lnkCreateAccount;
    [Builder.Object] private readonly Gtk.Label lblAccount;
    [Builder.Object] private readonly Gtk.Image imgCloudCheck;
    #pragma warning restore 649, 169

    /// <summary>
    /// Master key entries for the file and online panels; the MasterKey property picks one of them
    /// by the current mode.
    /// </summary>
    private readonly PasswordEntry txtMasterKey;
    private readonly PasswordEntry txtMasterKeyOnline;
    private readonly InfoTextView lblBackupMigrationWarning;
    /// <summary>
    /// Source passed to the last LoadDataSource call, possibly null; SaveDataSource compares IDs
    /// against it and OnMigrate clones it.
    /// </summary>
    private BaseConnectionDataSource loadedDataSource;
    /// <summary>
    /// Whether the no-backup prompt has been settled; copied from the source on load, set true for
    /// a null source, and written back by SaveDataSource.
    /// </summary>
    private bool backupConfirmed;
    /// <summary>
    /// Set by LoadDataSource; it changes the list of modes, shows the migration warning and hides
    /// the migrate button.
    /// </summary>
    private bool migration;


    public BackupDataSourceView() : base()
    {
		new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butMasterKeyView"));
		new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butMasterKeyViewOnline"));
		
		this.lblBackupMigrationWarning = new InfoTextView(this.Builder.GetObject("lblBackupMigrationWarning") as Gtk.Label);
		this.txtMasterKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtMasterKey"), this.Builder.GetObject("butMasterKeyView") as Gtk.Button);
		this.txtMasterKeyOnline = new PasswordEntry(this.Builder.GetRawOwnedObject("txtMasterKeyOnline"), this.Builder.GetObject("butMasterKeyViewOnline") as Gtk.Button);

		this.lnkOnlineBackup.Uri = "https://docs.example/onlinebackup_introduction.htm";

		// Keeps the interval spinner enabled only while interval backups are checked;
		// SetControlStates applies the same state whenever the view is refreshed.
		this.chkBackupInterval.Toggled += (sender, args) => this.sbInterval.Sensitive = this.chkBackupInterval.Active;
    }

    /// <summary>
    /// Read from the combo on every access, so all mode-dependent code follows the current
    /// selection.
    /// </summary>
    private BackupConnectionType BackupConnectionType => this.cbBackupMode.GetSelectedValue<BackupConnectionType>();

    private BackupDescriptor CurrentBackupDescriptor => BackupManager.GetBackupDescriptor(this.loadedDataSource);
    private string Folder { get => this.txtFolder.Text; set => this.txtFolder.Text = value; }
    private string Filename { get => this.txtFilename.Text; set => this.txtFilename.Text = value; }
	private string MasterKey
	{
		// Unknown yields an empty key, File the file entry, and every other mode, including None,
		// the online entry.
		get => this.BackupConnectionType switch
		{
			BackupConnectionType.Unknown => string.Empty,
			BackupConnectionType.File => this.txtMasterKey.Password,
			_ => this.txtMasterKeyOnline.Password,
		};
		// Only File and Online store the value; in any other mode the assignment is dropped, so
		// the mode must be selected before the key is set.
		set
		{
			switch (this.BackupConnectionType)
			{
				case BackupConnectionType.File:
					this.txtMasterKey.Password = value;
					break;
				
				case BackupConnectionType.Online:
					this.txtMasterKeyOnline.Password = value;
					break;
			}
		}
	}
	private string BackupName { get => this.txtBackupName.Text; set => this.txtBackupName.Text = value; }

	public void LoadDataSource(BaseConnectionDataSource connectionDataSource, bool isMigration = false)
    {
        this.migration = isMigration;
        this.loadedDataSource = connectionDataSource;
        
        if (connectionDataSource is not null)
        {
            // Starts from the stored type and may be replaced below for display only; the stored
            // value on the source is not changed here.
            BackupConnectionType backupType = connectionDataSource.BackupConnectionType;

            this.cbExportFileVersion.PopulateLocalized<RDMExportVersion>(value => value == connectionDataSource.BackupFileVersion);
            this.LoadBackupTypes();
            // During migration a deprecated stored mode is shown as File, so the file panel opens
            // in its place.
            if (this.migration && BackupManager.Find(backupType).IsDeprecated)
            {
                backupType = BackupConnectionType.File;
            }
            
            // A source with no type but a remembered online backup name is shown as Online, so
            // that name still opens on the online panel.
            if (!this.migration && backupType == BackupConnectionType.Unknown && !string.IsNullOrEmpty(connectionDataSource.OnlineBackupDataSourceName))
            {
                backupType = BackupConnectionType.Online;
            }
            
            // Must come before MasterKey is set below, since the setter picks its entry from this
            // selection.
            this.cbBackupMode.SetValue(backupType);
            
            this.backupConfirmed = connectionDataSource.BackupConfirmed;
            
            this.BackupName = connectionDataSource.OnlineBackupDataSourceName;    

            this.Folder = connectionDataSource.BackupDirectory;
            this.MasterKey = connectionDataSource.BackupMasterkey;
            this.Filename = connectionDataSource.BackupFileName;

            // With no type and no file name, the data source name is proposed in place of the
            // empty stored value.
            if (connectionDataSource.BackupConnectionType == BackupConnectionType.Unknown && string.IsNullOrEmpty(connectionDataSource.BackupFileName))
            {
                this.txtFilename.Text = connectionDataSource.Name;
            }

            // Branches on the stored type, not the displayed one: a stored Online source skips
            // loading triggers, which SaveDataSource fixes for Online, while an Unknown source
            // shown as Online still loads them.
            if (connectionDataSource.BackupConnectionType == BackupConnectionType.Online)
            {
               this.SetControlStates();
               return;
            }
            
            this.chkBackupInterval.Active = connectionDataSource.BackupInterval != 0;
            this.chkOnDataSourceChanged.Active = connectionDataSource.BackupBeforeDataSourceChanged;
            this.chkOnEntryEdited.Active = connectionDataSource.BackupAfterEntryEdited;
            this.chkBackupInterval.Active = connectionDataSource.BackupInterval != 0;
            this.chkOnApplicationClose.Active = connectionDataSource.BackupOnApplicationClose;
            // BackupInterval is kept in milliseconds and shown in minutes, e.g. 300000 / 1000 / 60
            // = 5.
            double interval = connectionDataSource.BackupInterval / 1000.0 /  60.0;
            this.sbInterval.Value = interval;
        }
        else
        {   
            // With no source there is nothing to confirm, so validation will not prompt; the
            // fields are cleared and the defaults are after-edit backups with a one-minute
            // interval.
            this.backupConfirmed = true;
            this.BackupName = string.Empty;
            this.Filename = string.Empty;
            this.Folder = string.Empty;
            this.MasterKey = string.Empty;
            this.chkOnDataSourceChanged.Active = this.chkBackupInterval.Active = false;

            this.chkOnEntryEdited.Active = true;
            this.sbInterval.Value = 1;
        }
        this.SetControlStates();
    }

    private void LoadBackupTypes()
    {
        // Outside migration the list holds only None and the predicate selects None; during
        // migration Unknown and the deprecated modes are added and File is selected instead.
        List<BackupConnectionType> prefill = [BackupConnectionType.None];
        // Modes whose descriptor is found and flagged deprecated; a mode with no descriptor is
        // left out by the null-conditional check.
        BackupConnectionType[] deprecated = Enum.GetValues<BackupConnectionType>().Where(type => BackupManager.Find(type)?.IsDeprecated == true).ToArray();
        BackupConnectionType toLoad = BackupConnectionType.None;
        Dictionary<BackupConnectionType, string> specialNames = new();
        
        if (migration)
        {
            prefill = [BackupConnectionType.Unknown, ..deprecated, ..prefill];
            toLoad = BackupConnectionType.File;
        }
        
        foreach (BackupConnectionType type in deprecated)
        {
            // Deprecated modes are labelled with their translated name followed by the deprecated
            // marker.
            specialNames.Add(type, $"{LocalizationManager.TranslateEnum(type)} ({UIResources.lblDeprecated})");
        }

        // Each load starts from an empty store before the combo is repopulated.
        this.backupStore.Clear();
        this.cbBackupMode.PopulateLocalized(type => type == toLoad, prefill.ToArray(), specialNames);
    }

    public void SaveDataSource(BaseConnectionDataSource connectionDataSource)
    {
        if (connectionDataSource is null)
        {
            return;
        }

        // Every location field is cleared first so switching modes keeps no value from the
        // previous mode; only the branch for the chosen mode refills them.
        connectionDataSource.BackupConnectionType = this.BackupConnectionType;
        connectionDataSource.OnlineBackupDataSourceName = string.Empty;
        connectionDataSource.BackupFileName = string.Empty;
        connectionDataSource.BackupDirectory = string.Empty;
        connectionDataSource.BackupMasterkey = string.Empty;
        connectionDataSource.BackupConfirmed = this.backupConfirmed;
        connectionDataSource.BackupFileVersion = this.cbExportFileVersion.GetSelectedValue<RDMExportVersion>();

        // Modes other than File and Online keep just the type, confirmation and file version, and
        // their trigger settings are left as they were.
        switch (this.BackupConnectionType)
        {
            case BackupConnectionType.File:
                connectionDataSource.BackupFileName = this.Filename;
                connectionDataSource.BackupDirectory = this.Folder;
                connectionDataSource.BackupMasterkey = this.MasterKey;

                connectionDataSource.BackupAfterEntryEdited = this.chkOnEntryEdited.Active;
                connectionDataSource.BackupBeforeDataSourceChanged = this.chkOnDataSourceChanged.Active;
                connectionDataSource.BackupOnApplicationClose = this.chkOnApplicationClose.Active;

                if (this.chkBackupInterval.Active)
                {
                    // The interval is clamped to 1–9999 minutes and then turned into milliseconds,
                    // e.g. 0 becomes 1 and 60000; 9999 gives 599940000, within uint range.
                    int v = Math.Max(1, Math.Min(9999, this.sbInterval.ValueAsInt));
                    connectionDataSource.BackupInterval = (uint)(v * 1000 * 60);
                }
                else
                {
                    connectionDataSource.BackupInterval = 0;
                }

                break;
            
            case BackupConnectionType.Online:
                connectionDataSource.OnlineBackupDataSourceName = this.BackupName;
                connectionDataSource.BackupMasterkey = this.MasterKey;
                // Online mode turns off the interval, close and change triggers and keeps
                // after-edit backups on.
                connectionDataSource.BackupInterval = 0;
                connectionDataSource.BackupOnApplicationClose = false;
                connectionDataSource.BackupBeforeDataSourceChanged = false;
                connectionDataSource.BackupAfterEntryEdited = true; //onlinebackup migration thing
                break;
        }
        
        // The backup timer is reset only when saving into the loaded source itself, matched by ID,
        // and not when saving into another object with a different ID.
        if (this.loadedDataSource is not null && this.loadedDataSource.ID.Equals(connectionDataSource.ID))
        {
            BackupManager.ResetBackgroundBackupTimer(connectionDataSource);
        }
    }

    public void SetControlStates()
    {
        // Modes with no case here, such as None, leave the panel and trigger visibility as the
        // previous call set them.
        switch (this.BackupConnectionType)
	    {
		    case BackupConnectionType.Unknown:
			    this.stackBackup.Visible = false;
			    this.boxTriggers.Visible = false;
			    break;
		    case BackupConnectionType.File:
				   this.stackBackup.SetVisibleChildFull("FileStack", Gtk.StackTransitionType.None);
				   this.stackBackup.Visible = true;
				   this.boxTriggers.Visible = true;
				   break;
		    case BackupConnectionType.Online:
				   this.stackBackup.SetVisibleChildFull("OnlineStack", Gtk.StackTransitionType.None);
				   this.stackBackup.Visible = true;
				   this.boxTriggers.Visible = false;
				   // Migrating elsewhere is offered only for a source already stored as Online,
				   // and not while this view is itself in migration.
				   this.butMigrate.Visible = !this.migration && this.loadedDataSource?.BackupConnectionType == BackupConnectionType.Online;
				   break;
	    }

	    // The export version picker and its label show only for File and Online.
	    this.lblExportFileVersion.Visible = this.cbExportFileVersion.Visible = this.BackupConnectionType is BackupConnectionType.File or BackupConnectionType.Online;

        this.sbInterval.Sensitive = this.chkBackupInterval.Active;

		this.lblBackupMigrationWarning.Visible = this.migration;

		this.boxDaldevelAccount.Visible = this.BackupConnectionType == BackupConnectionType.Online;
		// Login and account creation show while logged out, logout and the account name while
		// logged in, and the status image follows the same state.
		this.butLogin.Visible = this.lnkCreateAccount.Visible = !CloudManager.IsLogged;
		this.butLogout.Visible = !this.butLogin.Visible;
		this.lblAccount.Visible = CloudManager.IsLogged;
		this.lblAccount.Text = CloudManager.LoggedUserName ?? string.Empty;
		this.imgCloudCheck.Pixbuf = (Pixbuf)(CloudManager.IsLogged ? ImageResources.StatusSuccessSmall : ImageResources.StatusFailSmall);
	}
	
    public bool ValidateDataSource()
    {
        // Saves into a new scratch source so the current choices can be checked without changing
        // the loaded one.
        BaseConnectionDataSource dataSource = new XmlConnectionDataSource();
        this.SaveDataSource(dataSource);
        
        // Prompts only while the question is unsettled and no mode is chosen.
        if (!this.backupConfirmed && dataSource.BackupConnectionType == BackupConnectionType.Unknown)
        {
            switch (UIManager.ShowYesNoCancelMessage(ImageResources.GetSectionImage(SvgNames.Backup), MsgResources.YouDontHaveBackupConfiguredConfigureNow, UIResources.butConfigureNow, UIResources.butDontConfigure, UIResources.butAskLater)) {
                // Configure now returns false so the view stays open for setup; don't configure
                // marks it settled; ask later leaves it unsettled so the prompt comes back next
                // time; any other result passes.
                case DialogResult.Yes:
                    return false;
                case DialogResult.No:
                    this.backupConfirmed = true;
                    return true;
                case DialogResult.Cancel:
                    this.backupConfirmed = false;
                    return true;
                default:
                    return true;
            }
        }
        
        // Otherwise the chosen mode's descriptor checks the scratch source's values.
        return BackupManager.GetBackupDescriptor(dataSource).ValidateDataSource();
    }

    private void OnBackupModeChange(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnFolderSetting(object sender, EventArgs args)
    {
        // The picker starts at the current folder text, and a blank result keeps the old folder.
        UIManager.ShowSelectFolder((filename) =>
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                return;
            }

            this.txtFolder.Text = filename;
        }, this.txtFolder.Text);
    }

	void OnVariables(object sender, EventArgs args)
	{
		SelectVariableParameter parameter = new(false);
		parameter.IncludeGlobal = true;
		parameter.IncludeEnvironment = true;
		
		// A chosen variable replaces the master key of the current mode; a blank choice changes
		// nothing.
		string variableSelected = Daldevel.RemoteDesktopManager.Kernel.UIService.SelectVariable(parameter);
		if (!string.IsNullOrWhiteSpace(variableSelected))
		{
			this.MasterKey = variableSelected;
		}
	}

    private void OnBackupName(object sender, EventArgs args)
    {
        string[] filenames = OnlineBackupManager.GetBackupDataSources(false);

        // Without a cloud login no selector window opens.
        if (!CloudManager.IsLogged)
        {
            return;
        }

        using OnlineBackupSelectorWindow w = new(filenames);
        // The picked name is kept only for a run result of -3; any other result leaves the name
        // unchanged.
        if (w.Run() == -3)
        {
            this.BackupName = w.BackupDataSourceName;
        }
    }
	
	private void OnMigrate(object sender, EventArgs args)
	{
		// There is nothing to migrate when the source is not Online and its current backup can
		// already run.
		if (this.loadedDataSource.BackupConnectionType != BackupConnectionType.Online
		    && BackupManager.GetBackupDescriptor(this.loadedDataSource).CanDoBackup())
		{
			return;
		}

		// Edits go to a clone, so cancelling the window leaves the loaded source untouched.
		BaseConnectionDataSource dataSource = this.loadedDataSource.Clone();
		using BackupConfigurationWindow w = new(dataSource, true);
		if (w.Run() != (int)Gtk.ResponseType.Ok)
		{
			return;
		}

		// Assign runs only when MigrateTo reports success; either way the view then reloads the
		// loaded source outside migration mode.
		if (BackupManager.MigrateTo(this.loadedDataSource, dataSource))
		{
			dataSource.Assign(this.loadedDataSource);
		}

		this.LoadDataSource(this.loadedDataSource, false);
    }

    private void OnLogin(object sender, EventArgs args)
    {
	    // The controls refresh only after a successful login, while logout always refreshes them.
	    if (!CloudManager.Login(true, false))
	    {
		    return;
	    }
	    
	    this.SetControlStates();
    }
    
    private void OnLogout(object sender, EventArgs args)
    {
	    CloudManager.Logout(true);
	    this.SetControlStates();
    }

    private void OnCreateAccount(object sender, Gtk.ActivateLinkArgs args)
    {
	    ActionManager.CreateRDMOAccount();
    }
}
