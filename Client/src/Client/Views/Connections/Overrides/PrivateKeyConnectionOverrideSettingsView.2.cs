/*
 * Edits the private-key part of a connection override in a GTK form. Loading fills the key-type
 * combo (minus excluded types), the vault or repository combo and the entries from a
 * BaseConnectionOverride, and saving writes back only the fields the chosen type uses, blanking
 * the rest. The selected key type (model column 1) drives everything: which repositories
 * LoadPrivateKeySessionList lists, what PrivateKeyConnectionID returns, and which fields
 * PrivateKey and SaveConnectionFromControls copy. Key text that is pasted, browsed or generated is
 * held in privateKeyData and privateKeyFileName, because after loading the text view shows only a
 * placeholder message. Loading must select the key type before building the repository list, and
 * must build that list before a stored connection ID can be reselected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;

namespace Client.Views.Connections.Overrides
{
    [OverrideSettingsViewForTypeDescriptor(typeof(FtpConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(PuttyConnectionTypeDescriptor))]
    public partial class PrivateKeyConnectionOverrideSettingsView : BaseConnectionOverrideView
    {
        #region constants

        /// <summary>
        /// Index of the model column that holds the typed value in both combos: a PrivateKeyType in
        /// cbPrivateKeyType, a Connection in cbPrivateKeyConnectionID (where column 0 holds the
        /// full name). Other methods use the literal 1 for the same column.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion

        #region Private class members
        
        /// <summary>
        /// Real key text for the Data type. PrivateKey and SaveConnectionFromControls read this
        /// field rather than the text view, because after loading the view holds only a placeholder
        /// message.
        /// </summary>
        private string privateKeyData = string.Empty;
        /// <summary>
        /// Path the Data key text was read from. Browsing sets it; pasting, generating and clearing
        /// reset it to empty because that text has no file.
        /// </summary>
        private string privateKeyFileName = string.Empty;
        /// <summary>
        /// Backing fields for the Show* properties, all set to true by the constructor. Each one
        /// that is false adds its type to the list GetExcludedKeyType builds.
        /// </summary>
        private bool showData;
        private bool showFile;
        private bool showLink;
        private bool showMyDefault;
        private bool showNoKey;
        private bool showPrivateVault;
        /// <summary>
        /// Must be true for OnPrivateKeyView to open the key viewer.
        /// </summary>
        private bool canPressViewPrivateKey;
        
        #endregion
        
        #region Public Properties
        
        /// <summary>
        /// Builds a new DataPrivateKey from the form's current state, using the selected key type
        /// to decide which fields to fill and blanking the others. The passphrase is copied only
        /// while "always prompt" is off, so a prompting key never carries a stored passphrase.
        /// Example: File with prompting off yields the filename entry's text plus the passphrase
        /// entry's password, with empty connection ID and data.
        /// </summary>
        public DataPrivateKey PrivateKey
        {
            get
            {
                DataPrivateKey key = new DataPrivateKey { PrivateKeyPassPhrase = string.Empty, PrivateKeyType = CurrentPrivateKeyType };
                switch (key.PrivateKeyType)
                {
                    case PrivateKeyType.None:
                        key.PrivateKeyType = PrivateKeyType.None;
                        key.PrivateKeyConnectionID = string.Empty;
                        key.PrivateKeyFileName = string.Empty; 
                        key.PrivateKeyData = string.Empty; 
                        key.PrivateKeyPassPhrase = string.Empty;
                        break;
                    case PrivateKeyType.File:
                        key.PrivateKeyType = PrivateKeyType.File;
                        key.PrivateKeyConnectionID = string.Empty;
                        key.PrivateKeyFileName = txtPrivateKeyFilename.Text;
                        key.PrivateKeyData = string.Empty; 
                        key.PrivateKeyPromptForPassPhrase = chkAlwaysPromptForPassphrase.Active;
                        key.PrivateKeyPassPhrase = !chkAlwaysPromptForPassphrase.Active ? txtPrivateKeyPassPhrase.Password : string.Empty;
                        break;
                    case PrivateKeyType.Data:
                        key.PrivateKeyType = PrivateKeyType.Data;
                        key.PrivateKeyConnectionID = string.Empty;
                        // For Data the file name only records where the text came from; the key
                        // itself is privateKeyData, not the text view.
                        key.PrivateKeyFileName = privateKeyFileName;
                        key.PrivateKeyData = privateKeyData;
                        key.PrivateKeyPromptForPassPhrase = chkAlwaysPromptForPassphrase.Active;
                        key.PrivateKeyPassPhrase = !chkAlwaysPromptForPassphrase.Active ? txtPrivateKeyPassPhrase.Password : string.Empty;
                        break;
                    case PrivateKeyType.Link:
                        key.PrivateKeyType = PrivateKeyType.Link;
                        // The ID comes from the active row of the repository combo and is null
                        // when no row is active.
                        key.PrivateKeyConnectionID = PrivateKeyConnectionID;
                        key.PrivateKeyFileName = string.Empty;
                        key.PrivateKeyData = string.Empty; 
                        key.PrivateKeyPassPhrase = string.Empty;
                        break;
                    case PrivateKeyType.MyDefault:
                        key.PrivateKeyType = PrivateKeyType.MyDefault;
                        key.PrivateKeyConnectionID = string.Empty;
                        key.PrivateKeyFileName = string.Empty; 
                        key.PrivateKeyData = string.Empty; 
                        key.PrivateKeyPassPhrase = string.Empty;
                        break;
                    case PrivateKeyType.PrivateVault:
                        key.PrivateKeyType = PrivateKeyType.PrivateVault;
                        key.PrivateKeyConnectionID = PrivateKeyConnectionID;
                        key.PrivateKeyFileName = string.Empty;
                        key.PrivateKeyData = string.Empty; 
                        key.PrivateKeyPassPhrase = string.Empty;
                        break;
                    case PrivateKeyType.IdentityFromSearch:
                        key.PrivateKeyType = PrivateKeyType.IdentityFromSearch;
                        key.PrivateKeyConnectionID = string.Empty;
                        // This type keeps only the search string typed in txtPrivateKeyName; file,
                        // data and passphrase are blanked.
                        key.PrivateKeySearchString = txtPrivateKeyName.Text;
                        key.PrivateKeyFileName = string.Empty;
                        key.PrivateKeyData = string.Empty;
                        key.PrivateKeyPassPhrase = string.Empty;
                        break;
                }
                return key;
            }
        }
        
        #endregion

        #region Controls properties

        #region Glade Widgets

#pragma warning disable 649
        [Builder.Object] private readonly Label lblVault;
        [Builder.Object] private readonly Label lblPrivateKeyName;
        [Builder.Object] private readonly Label lblPassphrase;
        [Builder.Object] private readonly Label lblFile;
        [Builder.Object] private readonly Label lblPrivateKey;
        [Builder.Object] private readonly Label lblOverrideUsername;
        [Builder.Object] private readonly Image imgShowPassphrase;
        [Builder.Object] private readonly Entry txtPrivateKeyFilename;
        [Builder.Object] private readonly Button butEditPersonalPrivateKey;
        [Builder.Object] private readonly Button butBrowsePrivateKeyRepository;
        [Builder.Object] private readonly Button butBrowsePrivateKeyFile;
        [Builder.Object] private readonly Button butViewPrivateKey;
        [Builder.Object] private readonly Button butClear;
        [Builder.Object] private readonly Button butPaste;
        [Builder.Object] private readonly Button butGenerateKey;
        [Builder.Object] private readonly Button butBrowsePrivateKeyData;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptForPassphrase;
        [Builder.Object] private readonly CheckButton chkOverridePrivateKey;
        [Builder.Object] private readonly TextView txtPrivateKeyData;
        [Builder.Object] private readonly ComboBox cbPrivateKeyType;
        [Builder.Object] private readonly ComboBox cbPrivateKeyConnectionID;
        [Builder.Object] private readonly Entry txtOverrideUsername;
        [Builder.Object] private readonly Entry txtPrivateKeyName;
        
        /// <summary>
        /// Not bound by Builder.Object: the constructor builds it from the raw passphrase entry
        /// plus a button box that holds the show and generator buttons.
        /// </summary>
        private readonly PasswordEntry txtPrivateKeyPassPhrase;
#pragma warning restore 649


        #endregion

        

        /// <summary>
        /// Reads the PrivateKeyType stored in the active row's value column. With no active row
        /// (for example an empty model) it falls back to None, so "nothing selected" behaves like
        /// no key.
        /// </summary>
        private PrivateKeyType CurrentPrivateKeyType
        {
            get
            {
                if (cbPrivateKeyType.GetActiveIter(out var iter))
                {
                    return (PrivateKeyType)cbPrivateKeyType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                }
                return PrivateKeyType.None;
            }
        }
        
        /// <summary>
        /// Connection stored in the active row of the repository combo, or null when no row is
        /// active; the null-conditional also yields null if the combo has no model.
        /// </summary>
        private Connection CurrentVaultOrRepository
        {
            get
            {
                if (cbPrivateKeyConnectionID.GetActiveIter(out var iter))
                {
                    return (Connection)cbPrivateKeyConnectionID.Model?.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return null;
            }
        }

        /// <summary>
        /// The getter returns the selected repository's ID string for Link and PrivateVault, an
        /// empty string for None, File and Data, and null when a repository is needed but none is
        /// active or for any other type. The setter selects the row whose ID matches, so the list
        /// must already be loaded for the current type.
        /// </summary>
        private string PrivateKeyConnectionID
        {
            get
            {
                switch (CurrentPrivateKeyType)
                {
                    case PrivateKeyType.None:
                    case PrivateKeyType.File:
                    case PrivateKeyType.Data:
                        return string.Empty;
                    case PrivateKeyType.Link:
                        var link = CurrentVaultOrRepository;
                        if (link == null)
                        {
                            return null;
                        }
                        return link.ID.ToString();
                    case PrivateKeyType.PrivateVault:
                        var vault = CurrentVaultOrRepository;
                        if (vault == null)
                        {
                            return null;
                        }
                        return vault.ID.ToString();
                    default:
                        return null;
                }
            }
            set
            {
                // Null or empty input leaves the current selection as it is and shows no error.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // The lookup searches only the rows now in the store. If the stored repository is
                // not among them, the user is told the setting will be lost, and saving then reads
                // null from the getter unless a row was active.
                if ( !SelectVaultOrRepository(value))
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindThePrivateKeyThisSettingWillBeLost);
                }
            }
        }

        #endregion

        #region Control using properties

        /// <summary>
        /// Each Show* setter stores its flag and calls SetControlStates. The flags feed
        /// GetExcludedKeyType, which runs only from LoadConnectionInControls, so a change adds or
        /// removes combo items only at the next load.
        /// </summary>
        [Category("Northwind")]
        public bool ShowData
        {
            get => showData;
            set
            {
                showData = value;
                SetControlStates();
            }
        }

        [Category("Northwind")]
        public bool ShowFile
        {
            get => showFile;
            set
            {
                showFile = value;
                SetControlStates();
            }
        }

        [Category("Northwind")]
        public bool ShowLink
        {
            get => showLink;
            set
            {
                showLink = value;
                SetControlStates();
            }
        }

        [Category("Northwind")]
        public bool ShowMyDefault
        {
            get => showMyDefault;
            set
            {
                showMyDefault = value;
                SetControlStates();
            }
        }

        [Category("Northwind")]
        public bool ShowNoKey
        {
            get => showNoKey;
            set
            {
                showNoKey = value;
                SetControlStates();
            }
        }

        [Category("Northwind")]
        public bool ShowPrivateVault
        {
            get => showPrivateVault;
            set
            {
                showPrivateVault = value;
                SetControlStates();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Assigns the six show flags through their fields, which skips the SetControlStates call
        /// that each property setter makes.
        /// </summary>
        public PrivateKeyConnectionOverrideSettingsView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode) : base(connection, connectionOverride, overrideMode)
        {
            txtPrivateKeyPassPhrase = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtPrivateKeyPassPhrase)), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordButtons"), Builder.GetRawOwnedObject("butShowPassphrase"), Builder.GetRawOwnedObject("butPasswordGenerator")));

            showNoKey = true; showFile = true; showData = true; showLink = true; showMyDefault = true; showPrivateVault = true;
        }
        #endregion

        #region BaseConnectionOverrideView (Abstract impl)

        /// <summary>
        /// Order matters: the combo is repopulated, the stored type is selected, the repository
        /// list is built for that type, and only then can the Link or PrivateVault ID be
        /// reselected. Both exits return true.
        /// </summary>
        public override sealed bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            chkOverridePrivateKey.Active = connectionOverride.OverridePrivateKey;

            // Empties the type list so a second load does not duplicate entries;
            // GetExcludedKeyType, evaluated as an argument on the next line, clears it again
            // before PopulateLocalized fills it.
            if (cbPrivateKeyType.Model is ListStore privateKeyTypestore)
            {
                privateKeyTypestore.Clear();
            }

            // Adds every PrivateKeyType not in the exclusion array; the predicate marks the
            // override's stored type as the one to select.
            WidgetUtils.PopulateLocalized<PrivateKeyType>(cbPrivateKeyType, delegate (PrivateKeyType value) { return value == connectionOverride.PrivateKeyType; }, GetExcludedKeyType());
            
            txtPrivateKeyFilename.Text = connectionOverride.PrivateKeyFileName;

            // The stored key text goes only into the field; the text view gets a placeholder
            // below, so saving without edits writes back this unchanged data.
            privateKeyData = connectionOverride.PrivateKeyData;
            privateKeyFileName = connectionOverride.PrivateKeyFileName;

            // Must come before LoadPrivateKeySessionList, which reads CurrentPrivateKeyType to
            // choose which engine's repositories to list.
            SelectPrivateKeyType(connectionOverride.PrivateKeyType);

            // Must run before the PrivateKeyConnectionID assignments below, which search this list
            // for the stored ID.
            LoadPrivateKeySessionList();

            txtPrivateKeyPassPhrase.Password = connectionOverride.PrivateKeyPassPhrase;
            chkAlwaysPromptForPassphrase.Active = connectionOverride.PrivateKeyPromptForPassPhrase;
            txtOverrideUsername.Text = connectionOverride.PrivateKeyOverrideUsername;

            switch (connectionOverride.PrivateKeyType)
            {
                case PrivateKeyType.File:
                    txtPrivateKeyFilename.Text = connectionOverride.PrivateKeyFileName;
                    break;
                case PrivateKeyType.Data:
                    // Shows a placeholder message instead of the key text; the real data stays in
                    // privateKeyData.
                    txtPrivateKeyData.Buffer.Text = MsgResources.PrivateKeyPreviouslySaved;
                    break;
                case PrivateKeyType.Link:
                    // Goes through the property setter, which activates the matching repository
                    // row or shows the "setting will be lost" message.
                    PrivateKeyConnectionID = connectionOverride.PrivateKeyConnectionID;
                    break;
                case PrivateKeyType.PrivateVault:
                    PrivateKeyConnectionID = connectionOverride.PrivateKeyConnectionID;
                    break;
                case PrivateKeyType.None:
                default:
                    return true;
            }

            return true;
        }

        public override bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            // With the override box off, the method returns false and leaves every field of
            // connectionOverride unchanged, including OverridePrivateKey.
            if (!chkOverridePrivateKey.Active)
            {
                return false;
            }

            connectionOverride.OverridePrivateKey = chkOverridePrivateKey.Active;
            connectionOverride.PrivateKeyPromptForPassPhrase = chkAlwaysPromptForPassphrase.Active;
            // Cleared first, so a passphrase survives only for File and Data with prompting off;
            // every other path leaves it empty.
            connectionOverride.PrivateKeyPassPhrase = string.Empty;
            // Reads the value column of the selected row. Each case below assigns the same type
            // again and then fills or blanks the fields that type uses.
            connectionOverride.PrivateKeyType = cbPrivateKeyType.GetSelectedValue<PrivateKeyType>();

            switch (connectionOverride.PrivateKeyType)
            {
                case PrivateKeyType.None:
                    connectionOverride.PrivateKeyType = PrivateKeyType.None;
                    connectionOverride.PrivateKeyConnectionID = string.Empty;
                    connectionOverride.PrivateKeyFileName = string.Empty;
                    connectionOverride.PrivateKeyData = string.Empty; 
                    connectionOverride.PrivateKeyPassPhrase = string.Empty;
                    connectionOverride.PrivateKeyOverrideUsername = string.Empty;
                    break;
                case PrivateKeyType.File:
                    connectionOverride.PrivateKeyType = PrivateKeyType.File;
                    connectionOverride.PrivateKeyConnectionID = string.Empty;
                    connectionOverride.PrivateKeyFileName = txtPrivateKeyFilename.Text;
                    connectionOverride.PrivateKeyData = string.Empty; 
                    // The override username is kept only for File and Data; Link, MyDefault,
                    // PrivateVault and None blank it.
                    connectionOverride.PrivateKeyOverrideUsername = txtOverrideUsername.Text;
                    if (!(chkAlwaysPromptForPassphrase.Active))
                    {
                        connectionOverride.PrivateKeyPassPhrase = txtPrivateKeyPassPhrase.Password;
                    }

                    break;
                case PrivateKeyType.Data:
                    connectionOverride.PrivateKeyType = PrivateKeyType.Data;
                    connectionOverride.PrivateKeyConnectionID = string.Empty;
                    // Data is saved from the fields, not the text view, since the view may hold
                    // only the placeholder.
                    connectionOverride.PrivateKeyFileName = privateKeyFileName;
                    connectionOverride.PrivateKeyData = privateKeyData; 
                    connectionOverride.PrivateKeyOverrideUsername = txtOverrideUsername.Text;
                    if (!(chkAlwaysPromptForPassphrase.Active))
                    {
                        connectionOverride.PrivateKeyPassPhrase = txtPrivateKeyPassPhrase.Password;
                    }

                    break;
                case PrivateKeyType.Link:
                    connectionOverride.PrivateKeyType = PrivateKeyType.Link;
                    // Null when no repository row is active, because the getter returns null then.
                    connectionOverride.PrivateKeyConnectionID = PrivateKeyConnectionID;
                    connectionOverride.PrivateKeyFileName = string.Empty;
                    connectionOverride.PrivateKeyData = string.Empty;
                    connectionOverride.PrivateKeyPassPhrase = string.Empty;
                    connectionOverride.PrivateKeyOverrideUsername = string.Empty;
                    break;
                case PrivateKeyType.MyDefault:
                    connectionOverride.PrivateKeyType = PrivateKeyType.MyDefault;
                    connectionOverride.PrivateKeyConnectionID = string.Empty;
                    connectionOverride.PrivateKeyFileName = string.Empty;
                    connectionOverride.PrivateKeyData = string.Empty; 
                    connectionOverride.PrivateKeyPassPhrase = string.Empty;
                    connectionOverride.PrivateKeyOverrideUsername = string.Empty;
                    break;
                case PrivateKeyType.PrivateVault:
                    connectionOverride.PrivateKeyType = PrivateKeyType.PrivateVault;
                    connectionOverride.PrivateKeyConnectionID = PrivateKeyConnectionID;
                    connectionOverride.PrivateKeyFileName = string.Empty;
                    connectionOverride.PrivateKeyData = string.Empty;
                    connectionOverride.PrivateKeyPassPhrase = string.Empty;
                    connectionOverride.PrivateKeyOverrideUsername = string.Empty;
                    break;
            }

            return true;
        }

        #endregion


        #region Private methods
        
        /// <summary>
        /// Lists the key types to leave out of the combo. IdentityFromSearch is always excluded.
        /// Link is also hidden when the private vault is current and the data source settings do
        /// not allow credential repositories there, and MyDefault when policy disables the personal
        /// private key. Example: ShowFile false plus that policy gives {IdentityFromSearch, File,
        /// MyDefault}. Without a ListStore model it returns an empty array, so nothing is excluded.
        /// </summary>
        private PrivateKeyType[] GetExcludedKeyType()
        {
            if (cbPrivateKeyType.Model is not ListStore store)
            {
                return Array.Empty<PrivateKeyType>();
            }

            // Side effect: empties the type list; the load path fills it again right after this
            // call.
            store.Clear();

            List<PrivateKeyType> keyTypeExcludedSessionType = new List<PrivateKeyType> { PrivateKeyType.IdentityFromSearch };
            if (!ShowNoKey)
            {
                keyTypeExcludedSessionType.Add(PrivateKeyType.None);
            }

            if (!ShowFile)
            {
                keyTypeExcludedSessionType.Add(PrivateKeyType.File);
            }

            if (!ShowData)
            {
                keyTypeExcludedSessionType.Add(PrivateKeyType.Data);
            }

            if (!ShowLink || (PrivateConnectionManager.IsCurrent && !ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault))
            {
                keyTypeExcludedSessionType.Add(PrivateKeyType.Link);
            }

            if (!ShowMyDefault || PolicyManager.Policy.DisableMyPersonalPrivateKey)
            {
                keyTypeExcludedSessionType.Add(PrivateKeyType.MyDefault);
            }

           
            if (!ShowPrivateVault)
            {
                keyTypeExcludedSessionType.Add(PrivateKeyType.PrivateVault);
            }

            return keyTypeExcludedSessionType.ToArray();
        }

        /// <summary>
        /// Signal-handler form of SetControlStates, for events that pass sender and args.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// The override checkbox stays enabled; every other widget passed in is enabled only while
        /// that checkbox is active, so unchecking it greys them out without hiding them.
        /// </summary>
        private void WalkControlsAndSetState(Widget widget)
        {
            widget.Sensitive = widget == chkOverridePrivateKey || chkOverridePrivateKey.Active;
        }

        /// <summary>
        /// Rebuilds the repository combo for the current key type. Link lists the
        /// credential-repository entries of the current data source engine, PrivateVault those of
        /// the private vault engine, and any other type leaves the list empty. Clearing drops the
        /// active row, so a previously chosen ID must be selected again afterwards.
        /// </summary>
        private void LoadPrivateKeySessionList()
        {
            if (cbPrivateKeyConnectionID.Model is not ListStore store)
            {
                return;
            }
            store.Clear();

            List<Connection> repositories = new List<Connection>();

            switch (CurrentPrivateKeyType)
            {
                case PrivateKeyType.Link:
                    EngineCurrencyManager.DataSourceEngine.CredentialsWithSubConnections.Where(credential => credential.Credentials.CredentialType == CredentialResolverConnectionType.CredentialRepository).ForEach(credential =>
                    {
                        repositories.Add(credential);
                    });
                    break;
                case PrivateKeyType.PrivateVault:
                    PrivateConnectionManager.Engine.CredentialsWithSubConnections.Where(credential => credential.Credentials.CredentialType == CredentialResolverConnectionType.CredentialRepository).ForEach(credential =>
                    {
                        repositories.Add(credential);
                    }); ;
                    break;
            }

            // Ordinal comparison is case-sensitive by character code, so "Zeta" sorts before
            // "alpha".
            repositories.Sort((a, b) => String.Compare(a.GetNameFull(), b.GetNameFull(), StringComparison.Ordinal));
            // Each row is (full name, Connection), matching COMBOBOX_COLUMN_VALUE as the value
            // column.
            repositories.ForEach(value => store.AppendValues(value.GetNameFull(), value));
        }

        /// <summary>
        /// Walks the rows and activates the first whose Connection ID, as a string, equals
        /// connectionId exactly; the callback returns true on a match to stop Foreach. Returns
        /// false for a null or empty ID, a model that is not a ListStore, or no match.
        /// </summary>
        private bool SelectVaultOrRepository(string connectionId)
        {
            if (cbPrivateKeyConnectionID.Model is not ListStore store || string.IsNullOrEmpty(connectionId))
            {
                return false;
            }

            var found = false;
            store.Foreach((model, _, treeIter) =>
            {
                if (!(model.GetValue(treeIter, 1) is Connection connection))
                {
                    return false;
                }

                if (connection.ID.ToString() != connectionId)
                {
                    return false;
                }

                cbPrivateKeyConnectionID.SetActiveIter(treeIter);
                found = true;
                return true;
            });

            return found;
        }

        /// <summary>
        /// Activates the first row whose value column equals type, stopping Foreach at the match.
        /// The cast expects every row's value column to hold a PrivateKeyType.
        /// </summary>
        private bool SelectPrivateKeyType(PrivateKeyType type)
        {
            if (cbPrivateKeyType.Model is ListStore store)
            {
                store.Foreach((model, _, treeIter) =>
                {
                    if ((PrivateKeyType)model.GetValue(treeIter, 1) != type)
                    {
                        return false;
                    }

                    cbPrivateKeyType.SetActiveIter(treeIter);
                    return true;
                });
            }

            return false;
        }

        #endregion
        #region Events
        /// <summary>
        /// Re-evaluates control states whenever the always-prompt checkbox changes.
        /// </summary>
        private void OnAlwaysPromptForPassphrase(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnBrowsePrivateKeyFile(object sender, EventArgs args)
        {

            // The callback ignores a null or empty selection. For File only the chosen path is
            // stored and the file is not read. For every other type the file's whole text becomes
            // the key data and its path becomes privateKeyFileName.
            UIManager.ShowOpenPanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, filenames =>
            {
                if (ArrayUtils.IsNullOrEmpty(filenames))
                {
                    return;
                }

                if (CurrentPrivateKeyType == PrivateKeyType.File)
                {
                    txtPrivateKeyFilename.Text = filenames[0];
                }
                else
                {
                    var buffer = File.ReadAllText(filenames[0]);
                    // TrimEnd removes every trailing character in the newline set, not a single
                    // newline: with "\n" as the newline, text ending in "\n\n" loses both.
                    if (buffer.EndsWith(Environment.NewLine))
                    {
                        buffer = buffer.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                    txtPrivateKeyData.Buffer.Text = buffer;
                    // Read back from the buffer so the field holds exactly what the view shows.
                    privateKeyData = txtPrivateKeyData.Buffer.Text;
                    privateKeyFileName = filenames[0];
                }

                SetControlStates();
            });
        }

        /// <summary>
        /// Offers a picker listing exactly the connections now in the repository combo, so only the
        /// current type's repositories appear. Only OK with a selection changes the combo, by ID
        /// lookup; the window is disposed in finally on every path.
        /// </summary>
        private void OnBrowsePrivateKeyRepository(object sender, EventArgs args)
        {
            if (cbPrivateKeyConnectionID.Model is not ListStore store )
            {
                return;
            }

            var selectConnectionView = new SelectEntryWindow(default(ConnectionContent))
            {
                HeaderTitle = UIResources.lblPrivateKey
            };
            
            List<Connection> connections = new List<Connection>();
            store.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, 1) is Connection value))
                {
                    return false;
                }
                connections.Add(value);
                // Returning false keeps Foreach walking, so every Connection row is collected.
                return false;
            });

            selectConnectionView.LoadConnectionList(connections.ToArray());
            try
            {
                var result = selectConnectionView.Run();
                if (result != (int)ResponseType.Ok || selectConnectionView.SelectedConnection == null)
                {
                    return;
                }

                SelectVaultOrRepository(selectConnectionView.SelectedConnection.ID.ToString());
            }
            finally
            {
                selectConnectionView.Dispose();
            }

        }

        private void OnEditPersonalPrivateKey(object sender, EventArgs args)
        {
            // Editing the user's personal private key is handed to ActionService with Engine.
            ActionService.EditMyPersonalPrivateKey(Engine);
        }

        /// <summary>
        /// Only OK together with a generated key replaces the data; the file name is cleared
        /// because the text does not come from a file. The window is disposed in finally.
        /// </summary>
        private void OnGenerateKey(object sender, EventArgs args)
        {
            var generatorWindow = new SSHKeyGeneratorWindow(Connection);
            try
            {
                var selection = generatorWindow.Run();
                if (selection != (int)ResponseType.Ok)
                {
                    return;
                }
                if (!generatorWindow.PrivateKeyGenerated)
                {
                    return;
                }

                txtPrivateKeyData.Buffer.Text = generatorWindow.PrivateKeyText;
                privateKeyData = txtPrivateKeyData.Buffer.Text;
                privateKeyFileName = string.Empty;
            }
            finally
            {
                generatorWindow.Dispose();
            }

        }

        private void OnPrivateKeyClear(object sender, EventArgs args)
        {
            // The confirmation appears only when key data exists; declining keeps the buffer and
            // both fields as they were.
            if (!string.IsNullOrEmpty(privateKeyData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations))
            {
                return;
            }

            txtPrivateKeyData.Buffer.Clear();
            privateKeyData = string.Empty;
            privateKeyFileName = string.Empty;
        }

        private void OnPrivateKeyPaste(object sender, EventArgs args)
        {
            // Same rule as clearing: existing data needs confirmation before the clipboard text
            // replaces it and the file name is reset.
            if (!string.IsNullOrEmpty(privateKeyData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations))
            {
                return;
            }

            txtPrivateKeyData.Buffer.Text = ClipboardManager.GetText();
            privateKeyData = txtPrivateKeyData.Buffer.Text;
            privateKeyFileName = string.Empty;
        }

        private void OnPrivateKeyTypeChange(object sender, EventArgs args)
        {
            // Rebuilds the repository list before SetControlStates so the new type's list is in
            // place; any earlier repository selection is dropped by the rebuild.
            LoadPrivateKeySessionList();
            SetControlStates();
        }

        private void OnPrivateKeyView(object sender, EventArgs args)
        {
            // The viewer opens only when this flag is set and key data exists, and it shows
            // privateKeyData, the real key, even when the text view holds the placeholder.
            if (canPressViewPrivateKey)
            {
                if (string.IsNullOrEmpty(privateKeyData))
                {
                    return;
                }

                var showPrivateKeyView = new ShowPrivateKeyWindow { PrivateKeyData = privateKeyData };
                showPrivateKeyView.Run();
                showPrivateKeyView.Dispose();
            }
        }
        #endregion
    }
}
