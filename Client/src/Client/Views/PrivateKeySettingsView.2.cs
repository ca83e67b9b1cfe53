/*
 * Hosts a GTK grid where the user chooses how a connection's private key is supplied: no key, a
 * key file path, key data stored inline, a link to a repository entry, a personal default, a
 * private-vault entry, or an identity looked up from a credential by name. LoadPrivateKey pushes a
 * saved DataPrivateKey and its owning connection into the widgets, and the PrivateKey getter reads
 * the widgets back into a fresh DataPrivateKey. Whenever the chosen type or the prompt checkbox
 * changes, SetControlStates enables or hides the controls for that type. Inline key text lives in
 * the privateKeyData and privateKeyFileName fields, not in the text view, because a loaded key is
 * shown only as a placeholder message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Client.Helpers;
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
using Environment = System.Environment;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views
{
    /// <summary>
    /// Grid root comes from the builder file; the fields marked Gtk.Builder.Object are bound by
    /// name when Autoconnect runs in the constructor.
    /// </summary>
    public class PrivateKeySettingsView : Gtk.Grid
    {
        /// <summary>
        /// Index of the model column that holds each row's value in both combo boxes; column 0
        /// holds the display text, as AppendValues(name, value) shows. SelectVaultOrRepository and
        /// SelectPrivateKeyType read the same column through a literal 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        [Gtk.Builder.Object] private readonly Gtk.Label lblVault;
        [Gtk.Builder.Object] private readonly Gtk.Label lblPrivateKeyName;
        [Gtk.Builder.Object] private readonly Gtk.Label lblPassphrase;
        [Gtk.Builder.Object] private readonly Gtk.Label lblFile;
        [Gtk.Builder.Object] private readonly Gtk.Label lblPrivateKey;
        [Gtk.Builder.Object] private readonly Gtk.Image imgShowPassphrase;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtPrivateKeyFilename;
        [Gtk.Builder.Object] private readonly Gtk.Button butEditPersonalPrivateKey;
        [Gtk.Builder.Object] private readonly Gtk.Button butBrowsePrivateKeyRepository;
        [Gtk.Builder.Object] private readonly Gtk.Button butShowPassphrase;
        [Gtk.Builder.Object] private readonly Gtk.Button butPasswordGenerator;
        [Gtk.Builder.Object] private readonly Gtk.Button butBrowsePrivateKeyFile;
        [Gtk.Builder.Object] private readonly Gtk.Button butViewPrivateKey;
        [Gtk.Builder.Object] private readonly Gtk.Button butClear;
        [Gtk.Builder.Object] private readonly Gtk.Button butPaste;
        [Gtk.Builder.Object] private readonly Gtk.Button butGenerateKey;
        [Gtk.Builder.Object] private readonly Gtk.Button butBrowsePrivateKeyData;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkAlwaysPromptForPassphrase;
        [Gtk.Builder.Object] private readonly Gtk.TextView txtPrivateKeyData;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbPrivateKeyType;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbPrivateKeyConnectionID;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtPrivateKeyName;
        /// <summary>
        /// Not bound by attribute: the constructor builds it around the raw builder object together
        /// with the show-passphrase button.
        /// </summary>
        private readonly PasswordEntry txtPrivateKeyPassPhrase;
        /// <summary>
        /// Stays null until LoadPrivateKey runs; it decides which engine is used for the
        /// reveal-password check, the personal key editor and the key generator.
        /// </summary>
        private Connection loadedConnection;
        /// <summary>
        /// Real key text for the Data type; after loading, the text view holds only a placeholder,
        /// so the PrivateKey getter and the view dialog read this field.
        /// </summary>
        private string privateKeyData = string.Empty;
        /// <summary>
        /// Path of the file the inline data was imported from; it is cleared when the data comes
        /// from paste, generation or clear.
        /// </summary>
        private string privateKeyFileName = string.Empty;
        /// <summary>
        /// The Show flags pick which key types LoadPrivateKeyType offers in the type combo.
        /// </summary>
        private bool showData;
        private bool showFile;
        private bool showLink;
        private bool showMyDefault;
        private bool showNoKey;
        private bool showPrivateVault;
        /// <summary>
        /// Cached by SetTrueStatesValues at the end of SetControlStates, so OnPrivateKeyView acts
        /// only while the view button is both sensitive and visible.
        /// </summary>
        private bool canPressViewPrivateKey;

        /// <summary>
        /// Creates a fresh builder, so each instance gets its own widget tree.
        /// </summary>
        public PrivateKeySettingsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The base grid is the builder object named after this class, so the builder file must
        /// define an object with that name.
        /// </summary>
        private PrivateKeySettingsView(Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(PrivateKeySettingsView)))
        {
            // Binds the attributed fields and the handler methods declared in the builder file;
            // every later step uses those fields.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butShowPassphrase)));

            // The same show button is passed so that it toggles this entry's visibility.
            this.txtPrivateKeyPassPhrase = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPrivateKeyPassPhrase)), builder.GetObject(nameof(butShowPassphrase)) as Gtk.Button);

            // These flags must be true before LoadPrivateKeyType reads them; a bool field defaults
            // to false, which would list every filtered type as ignored.
            showNoKey = true;
            showFile = true;
            showData = true;
            showLink = true;
            showMyDefault = true;
            showPrivateVault = true;

            // Fills the type combo once at construction; LoadPrivateKey fills it again so that
            // policy and vault settings are read afresh.
            LoadPrivateKeyType();
        }

        /// <summary>
        /// Builds a new DataPrivateKey on every read. Each case sets only the fields that matter
        /// for the selected type and blanks the rest. For example, File with the prompt box checked
        /// yields the path from the entry, PromptForPassPhrase true and an empty passphrase. A type
        /// that has no case keeps only its type and the empty passphrase.
        /// </summary>
        public DataPrivateKey PrivateKey
        {
            get
            {
                var privateKey = new DataPrivateKey();

                // This default applies to types that reach no case below; each listed case sets
                // the passphrase again on its own.
                privateKey.PrivateKeyPassPhrase = string.Empty;
                privateKey.PrivateKeyType = CurrentPrivateKeyType;

                switch (privateKey.PrivateKeyType)
                {
                    case PrivateKeyType.NoKey:
                        privateKey.PrivateKeyType = PrivateKeyType.NoKey;
                        privateKey.PrivateKeyConnectionID = string.Empty;
                        privateKey.PrivateKeyFileName = string.Empty;
                        privateKey.PrivateKeyData = string.Empty;
                        privateKey.PrivateKeyPassPhrase = string.Empty;
                        break;
                    case PrivateKeyType.File:
                        privateKey.PrivateKeyType = PrivateKeyType.File;
                        privateKey.PrivateKeyConnectionID = string.Empty;
                        privateKey.PrivateKeyFileName = txtPrivateKeyFilename.Text;
                        privateKey.PrivateKeyData = string.Empty;
                        privateKey.PrivateKeyPromptForPassPhrase = chkAlwaysPromptForPassphrase.Active;
                        // The passphrase is stored only when the user is not prompted each time;
                        // with prompting on, it is dropped even if the entry holds text.
                        privateKey.PrivateKeyPassPhrase = !chkAlwaysPromptForPassphrase.Active ? txtPrivateKeyPassPhrase.Password : string.Empty;
                        break;
                    case PrivateKeyType.Data:
                        privateKey.PrivateKeyType = PrivateKeyType.Data;
                        privateKey.PrivateKeyConnectionID = string.Empty;
                        // Data takes the cached fields rather than the text view, whose buffer may
                        // still hold the placeholder message set by LoadPrivateKey.
                        privateKey.PrivateKeyFileName = privateKeyFileName;
                        privateKey.PrivateKeyData = privateKeyData;
                        privateKey.PrivateKeyPromptForPassPhrase = chkAlwaysPromptForPassphrase.Active;
                        privateKey.PrivateKeyPassPhrase = !chkAlwaysPromptForPassphrase.Active ? txtPrivateKeyPassPhrase.Password : string.Empty;
                        break;
                    case PrivateKeyType.Link:
                        privateKey.PrivateKeyType = PrivateKeyType.Link;
                        // Can be null when no repository row is active, because
                        // PrivateKeyConnectionID uses a null-conditional lookup.
                        privateKey.PrivateKeyConnectionID = PrivateKeyConnectionID;
                        privateKey.PrivateKeyFileName = string.Empty;
                        privateKey.PrivateKeyData = string.Empty;
                        privateKey.PrivateKeyPassPhrase = string.Empty;
                        break;
                    case PrivateKeyType.MyDefault:
                        privateKey.PrivateKeyType = PrivateKeyType.MyDefault;
                        privateKey.PrivateKeyConnectionID = string.Empty;
                        privateKey.PrivateKeyFileName = string.Empty;
                        privateKey.PrivateKeyData = string.Empty;
                        privateKey.PrivateKeyPassPhrase = string.Empty;
                        break;
                    case PrivateKeyType.PrivateVault:
                        privateKey.PrivateKeyType = PrivateKeyType.PrivateVault;
                        privateKey.PrivateKeyConnectionID = PrivateKeyConnectionID;
                        privateKey.PrivateKeyFileName = string.Empty;
                        privateKey.PrivateKeyData = string.Empty;
                        privateKey.PrivateKeyPassPhrase = string.Empty;
                        break;
                    case PrivateKeyType.IdentityFromCredential:
                        privateKey.PrivateKeyType = PrivateKeyType.IdentityFromCredential;
                        privateKey.PrivateKeyConnectionID = string.Empty;
                        // Stores the name typed by the user as a search string, not a connection
                        // ID.
                        privateKey.PrivateKeySearchString = txtPrivateKeyName.Text;
                        privateKey.PrivateKeyFileName = string.Empty;
                        privateKey.PrivateKeyData = string.Empty;
                        privateKey.PrivateKeyPassPhrase = string.Empty;
                        break;
                }

                return privateKey;
            }
        }

        /// <summary>
        /// Reads the enum from the value column of the active row, and falls back to NoKey when no
        /// row is active, for example while the combo is empty.
        /// </summary>
        private PrivateKeyType CurrentPrivateKeyType
        {
            get
            {
                Gtk.TreeIter iter;

                if (cbPrivateKeyType.GetActiveIter(out iter))
                {
                    return (PrivateKeyType)cbPrivateKeyType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return PrivateKeyType.NoKey;
            }
        }

        /// <summary>
        /// Returns the Connection object stored in the active row, or null when nothing is selected
        /// or the combo has no model.
        /// </summary>
        private Connection CurrentVaultOrRepository
        {
            get
            {
                Gtk.TreeIter iter;

                if (cbPrivateKeyConnectionID.GetActiveIter(out iter))
                {
                    return (Connection)cbPrivateKeyConnectionID.Model?.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return null;
            }
        }

        /// <summary>
        /// Every Show setter stores its flag and re-runs SetControlStates; the list of offered
        /// types changes only when LoadPrivateKeyType runs next.
        /// </summary>
        [System.ComponentModel.Category("Contoso")]
        public bool ShowData
        {
            get => showData;
            set
            {
                showData = value;

                SetControlStates();
            }
        }

        [System.ComponentModel.Category("Contoso")]
        public bool ShowFile
        {
            get => showFile;
            set
            {
                showFile = value;

                SetControlStates();
            }
        }

        [System.ComponentModel.Category("Contoso")]
        public bool ShowLink
        {
            get => showLink;
            set
            {
                showLink = value;

                SetControlStates();
            }
        }

        [System.ComponentModel.Category("Contoso")]
        public bool ShowMyDefault
        {
            get => showMyDefault;
            set
            {
                showMyDefault = value;

                SetControlStates();
            }
        }

        [System.ComponentModel.Category("Contoso")]
        public bool ShowNoKey
        {
            get => showNoKey;
            set
            {
                showNoKey = value;

                SetControlStates();
            }
        }

        [System.ComponentModel.Category("Contoso")]
        public bool ShowPrivateVault
        {
            get => showPrivateVault;
            set
            {
                showPrivateVault = value;

                SetControlStates();
            }
        }

        /// <summary>
        /// Getter gives an empty string for NoKey, File and Data, the selected row's ID for Link
        /// and PrivateVault (null if no row is active), and null for all other types.
        /// </summary>
        protected string PrivateKeyConnectionID
        {
            get
            {
                switch (CurrentPrivateKeyType)
                {
                    case PrivateKeyType.NoKey:
                    case PrivateKeyType.File:
                    case PrivateKeyType.Data:
                        return string.Empty;
                    case PrivateKeyType.Link:
                        return CurrentVaultOrRepository?.ID.ToString();
                    case PrivateKeyType.PrivateVault:
                        return CurrentVaultOrRepository?.ID.ToString();
                    default:
                        return null;
                }
            }

            // Setter ignores null or empty IDs; otherwise it needs the repository list to be
            // filled already, or the lookup fails and the user sees an error message.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                if (!this.SelectVaultOrRepository(value))
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindThePrivateKeyThisSettingWillBeLost);
                }
            }
        }

        /// <summary>
        /// Order matters: the connection is stored first, the type list is rebuilt, the type is
        /// selected, and then the repository list is filled for that type before an ID is selected
        /// from it. Setting PrivateKeyConnectionID any earlier would search an empty list and
        /// report the key as lost.
        /// </summary>
        public void LoadPrivateKey(DataPrivateKey privateKey, Connection connection)
        {
            this.loadedConnection = connection;
            this.LoadPrivateKeyType();
            // Both the entry and the cached fields take the saved values whatever the type, so
            // switching type later still keeps them.
            this.txtPrivateKeyFilename.Text = privateKey.PrivateKeyFileName;
            privateKeyData = privateKey.PrivateKeyData;
            privateKeyFileName = privateKey.PrivateKeyFileName;

            this.SelectPrivateKeyType(privateKey.PrivateKeyType);

            // Depends on CurrentPrivateKeyType, so it must run after SelectPrivateKeyType.
            this.LoadPrivateKeySessionList();

            // Passphrase and prompt flag are loaded for every type; the getter keeps them only for
            // File and Data.
            this.txtPrivateKeyPassPhrase.Password = privateKey.PrivateKeyPassPhrase;
            this.chkAlwaysPromptForPassphrase.Active = privateKey.PrivateKeyPromptForPassPhrase;

            switch (privateKey.PrivateKeyType)
            {
                case PrivateKeyType.File:
                    this.txtPrivateKeyFilename.Text = privateKey.PrivateKeyFileName;
                    break;
                case PrivateKeyType.Data:
                    // Only a placeholder message is shown; the key itself stays in privateKeyData,
                    // which the getter and the view dialog use.
                    this.txtPrivateKeyData.Buffer.Text = MsgResources.PrivateKeyPreviouslySaved;

                    break;
                case PrivateKeyType.Link:
                    // Goes through the property setter, which selects the matching row or warns
                    // that the setting will be lost.
                    this.PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
                    break;
                case PrivateKeyType.PrivateVault:
                    this.PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
                    break;
                case PrivateKeyType.IdentityFromCredential:
                    this.txtPrivateKeyName.Text = privateKey.PrivateKeySearchString;
                    break;
            }
        }

        /// <summary>
        /// Applies, for the current type, which controls are sensitive or visible, then makes
        /// labels and helper buttons follow their controls, then refreshes the view-button cache. A
        /// type with no case leaves the controls as they were.
        /// </summary>
        public void SetControlStates()
        {
            // Visibility of the view button depends only on the engine's reveal-password
            // permission for the loaded connection; each case sets its sensitivity.
            this.butViewPrivateKey.Visible = EngineCurrencyManager.EngineOrDefault(this.loadedConnection).Security.AllowRevealPassword(loadedConnection);

            switch (CurrentPrivateKeyType)
            {
                case PrivateKeyType.NoKey:
                    this.butEditPersonalPrivateKey.Visible = false;
                    this.txtPrivateKeyFilename.Sensitive = false;
                    this.butBrowsePrivateKeyFile.Sensitive = false;
                    this.butViewPrivateKey.Sensitive = false;
                    this.butClear.Sensitive = false;
                    this.butGenerateKey.Sensitive = false;
                    this.butPaste.Sensitive = false;
                    this.butBrowsePrivateKeyData.Sensitive = false;
                    this.txtPrivateKeyData.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Visible = true;
                    this.butBrowsePrivateKeyRepository.Sensitive = false;
                    this.butBrowsePrivateKeyRepository.Visible = true;
                    this.txtPrivateKeyPassPhrase.Sensitive = false;
                    this.chkAlwaysPromptForPassphrase.Sensitive = false;
                    this.txtPrivateKeyName.Visible = false;
                    break;

                case PrivateKeyType.File:
                    this.butEditPersonalPrivateKey.Visible = false;
                    this.txtPrivateKeyFilename.Sensitive = true;
                    this.butBrowsePrivateKeyFile.Sensitive = true;
                    this.butViewPrivateKey.Sensitive = false;
                    this.butClear.Sensitive = false;
                    this.butGenerateKey.Sensitive = false;
                    this.butPaste.Sensitive = false;
                    this.butBrowsePrivateKeyData.Sensitive = false;
                    this.txtPrivateKeyData.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Visible = true;
                    this.butBrowsePrivateKeyRepository.Sensitive = false;
                    this.butBrowsePrivateKeyRepository.Visible = true;

                    // With always-prompt checked the passphrase entry is disabled;
                    // OnAlwaysPromptForPassphrase re-runs this method so the entry follows the
                    // checkbox.
                    this.txtPrivateKeyPassPhrase.Sensitive = !chkAlwaysPromptForPassphrase.Active;
                    this.chkAlwaysPromptForPassphrase.Sensitive = true;
                    this.txtPrivateKeyName.Visible = false;
                    break;

                case PrivateKeyType.Data:
                    this.butEditPersonalPrivateKey.Visible = false;
                    this.txtPrivateKeyFilename.Sensitive = false;
                    this.butBrowsePrivateKeyFile.Sensitive = false;
                    // Data is the only type that enables viewing, clearing, generating, pasting
                    // and browsing for inline key data.
                    this.butViewPrivateKey.Sensitive = true;
                    this.butClear.Sensitive = true;
                    this.butGenerateKey.Sensitive = true;
                    this.butPaste.Sensitive = true;
                    this.butBrowsePrivateKeyData.Sensitive = true;
                    this.txtPrivateKeyData.Sensitive = true;
                    this.cbPrivateKeyConnectionID.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Visible = true;
                    this.butBrowsePrivateKeyRepository.Sensitive = false;
                    this.butBrowsePrivateKeyRepository.Visible = true;

                    this.txtPrivateKeyPassPhrase.Sensitive = !chkAlwaysPromptForPassphrase.Active;
                    this.chkAlwaysPromptForPassphrase.Sensitive = true;

                    this.txtPrivateKeyName.Visible = false;
                    break;

                case PrivateKeyType.Link:
                    this.butEditPersonalPrivateKey.Visible = false;
                    this.txtPrivateKeyFilename.Sensitive = false;
                    this.butBrowsePrivateKeyFile.Sensitive = false;
                    this.butViewPrivateKey.Sensitive = false;
                    this.butClear.Sensitive = false;
                    this.butGenerateKey.Sensitive = false;
                    this.butPaste.Sensitive = false;
                    this.butBrowsePrivateKeyData.Sensitive = false;
                    this.txtPrivateKeyData.Sensitive = false;
                    // Link and PrivateVault are the types that enable the repository combo and its
                    // browse button.
                    this.cbPrivateKeyConnectionID.Sensitive = true;
                    this.cbPrivateKeyConnectionID.Visible = true;
                    this.butBrowsePrivateKeyRepository.Sensitive = true;
                    this.butBrowsePrivateKeyRepository.Visible = true;
                    this.txtPrivateKeyPassPhrase.Sensitive = false;
                    this.chkAlwaysPromptForPassphrase.Sensitive = false;
                    this.txtPrivateKeyName.Visible = false;
                    break;

                case PrivateKeyType.MyDefault:
                    // MyDefault is the only type that shows the button for editing the personal
                    // private key.
                    this.butEditPersonalPrivateKey.Visible = true;
                    this.txtPrivateKeyFilename.Sensitive = false;
                    this.butBrowsePrivateKeyFile.Sensitive = false;
                    this.butViewPrivateKey.Sensitive = false;
                    this.butClear.Sensitive = false;
                    this.butGenerateKey.Sensitive = false;
                    this.butPaste.Sensitive = false;
                    this.butBrowsePrivateKeyData.Sensitive = false;
                    this.txtPrivateKeyData.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Visible = true;
                    this.butBrowsePrivateKeyRepository.Sensitive = false;
                    this.butBrowsePrivateKeyRepository.Visible = true;
                    this.txtPrivateKeyPassPhrase.Sensitive = false;
                    this.chkAlwaysPromptForPassphrase.Sensitive = false;
                    this.txtPrivateKeyName.Visible = false;
                    break;

                case PrivateKeyType.PrivateVault:
                    this.butEditPersonalPrivateKey.Visible = false;
                    this.txtPrivateKeyFilename.Sensitive = false;
                    this.butBrowsePrivateKeyFile.Sensitive = false;
                    this.butViewPrivateKey.Sensitive = false;
                    this.butClear.Sensitive = false;
                    this.butGenerateKey.Sensitive = false;
                    this.butPaste.Sensitive = false;
                    this.butBrowsePrivateKeyData.Sensitive = false;
                    this.txtPrivateKeyData.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Sensitive = true;
                    this.cbPrivateKeyConnectionID.Visible = true;
                    this.butBrowsePrivateKeyRepository.Sensitive = true;
                    this.butBrowsePrivateKeyRepository.Visible = true;
                    this.txtPrivateKeyPassPhrase.Sensitive = false;
                    this.chkAlwaysPromptForPassphrase.Sensitive = false;
                    this.txtPrivateKeyName.Visible = false;
                    break;

                case PrivateKeyType.IdentityFromCredential:
                    this.butEditPersonalPrivateKey.Visible = false;
                    this.txtPrivateKeyFilename.Sensitive = false;
                    this.butBrowsePrivateKeyFile.Sensitive = false;
                    this.butViewPrivateKey.Sensitive = false;
                    this.butClear.Sensitive = false;
                    this.butGenerateKey.Sensitive = false;
                    this.butPaste.Sensitive = false;
                    this.butBrowsePrivateKeyData.Sensitive = false;
                    this.txtPrivateKeyData.Sensitive = false;
                    this.cbPrivateKeyConnectionID.Sensitive = false;
                    // IdentityFromCredential hides the repository combo and its browse button and
                    // shows the name entry instead; every other case shows the combo and hides the
                    // name entry.
                    this.cbPrivateKeyConnectionID.Visible = false;
                    this.butBrowsePrivateKeyRepository.Sensitive = false;
                    this.butBrowsePrivateKeyRepository.Visible = false;
                    this.txtPrivateKeyPassPhrase.Sensitive = false;
                    this.chkAlwaysPromptForPassphrase.Sensitive = false;
                    this.txtPrivateKeyName.Visible = true;
                    break;
            }

            // These mirror steps must come after the switch because they copy the states that the
            // switch has just set.
            this.lblVault.Sensitive = this.cbPrivateKeyConnectionID.Sensitive;
            this.lblVault.Visible = this.cbPrivateKeyConnectionID.Visible;

            this.lblPassphrase.Sensitive = this.txtPrivateKeyPassPhrase.Sensitive;
            // The show and generate buttons act on the passphrase, so they share the entry's
            // sensitivity.
            this.butShowPassphrase.Sensitive = this.txtPrivateKeyPassPhrase.Sensitive;
            this.butPasswordGenerator.Sensitive = this.txtPrivateKeyPassPhrase.Sensitive;

            this.lblFile.Sensitive = this.txtPrivateKeyFilename.Sensitive;
            this.lblPrivateKey.Sensitive = this.butViewPrivateKey.Sensitive;
            this.lblPrivateKeyName.Visible = this.txtPrivateKeyName.Visible;

            // Runs last so the cached flag reflects the final sensitivity and visibility of the
            // view button.
            this.SetTrueStatesValues();
        }

        /// <summary>
        /// Only source of canPressViewPrivateKey; SetControlStates calls it at the end.
        /// </summary>
        private void SetTrueStatesValues()
        {
            this.canPressViewPrivateKey = butViewPrivateKey.Sensitive && butViewPrivateKey.Visible;
        }

        /// <summary>
        /// Clears the repository combo and, for Link or PrivateVault, fills it with entries whose
        /// credential type is private key repository: Link reads them from the data source engine,
        /// PrivateVault from the private connection engine. Any other type leaves the list empty.
        /// Clearing also drops the active row, so an ID must be selected again afterwards.
        /// </summary>
        private void LoadPrivateKeySessionList()
        {
            if (!(cbPrivateKeyConnectionID.Model is Gtk.ListStore store))
            {
                return;
            }

            store.Clear();

            switch (CurrentPrivateKeyType)
            {
                case PrivateKeyType.Link:
                    List<Connection> repositories = new List<Connection>();

                    EngineCurrencyManager.DataSourceEngine.CredentialsWithSubConnections.Where(credential => credential.Credentials.CredentialType == CredentialResolverConnectionType.PrivateKeyRepository).ForEach(credential =>
                    {
                        repositories.Add(credential);
                    });

                    // Ordinal sorting compares character codes, so uppercase letters come before
                    // lowercase: "Zeta" sorts ahead of "alpha".
                    repositories.Sort((a, b) => String.Compare(a.GetNameFull(), b.GetNameFull(), StringComparison.Ordinal));

                    repositories.ForEach(value =>
                    {
                        // Each row holds the display name in column 0 and the Connection in the
                        // value column.
                        store.AppendValues(value.GetNameFull(), value);
                    });

                    break;
                case PrivateKeyType.PrivateVault:
                    List<Connection> vaultRepositories = new List<Connection>();

                    PrivateConnectionManager.Engine.CredentialsWithSubConnections.Where(credential => credential.Credentials.CredentialType == CredentialResolverConnectionType.PrivateKeyRepository).ForEach(credential =>
                    {
                        vaultRepositories.Add(credential);
                    });

                    vaultRepositories.Sort((a, b) => String.Compare(a.GetNameFull(), b.GetNameFull(), StringComparison.Ordinal));

                    vaultRepositories.ForEach(value =>
                    {
                        store.AppendValues(value.GetNameFull(), value);
                    });
                    break;
            }
        }

        /// <summary>
        /// Clears the type combo and refills it, leaving out each type whose Show flag is off. Link
        /// is also left out when the private vault is current and data source settings disallow
        /// repositories there, and MyDefault is left out when policy disables the personal private
        /// key. IdentityFromCredential is never added to the ignore list here.
        /// </summary>
        private void LoadPrivateKeyType()
        {
            if (!(cbPrivateKeyType.Model is Gtk.ListStore store))
            {
                return;
            }

            store.Clear();

            List<PrivateKeyType> ignore = new List<PrivateKeyType>();

            if (!ShowNoKey)
            {
                ignore.Add(PrivateKeyType.NoKey);
            }

            if (!ShowFile)
            {
                ignore.Add(PrivateKeyType.File);
            }

            if (!ShowData)
            {
                ignore.Add(PrivateKeyType.Data);
            }

            if (!ShowLink || (PrivateConnectionManager.IsCurrent && !ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault))
            {
                ignore.Add(PrivateKeyType.Link);
            }

            if (!ShowMyDefault || PolicyManager.Policy.DisableMyPersonalPrivateKey)
            {
                ignore.Add(PrivateKeyType.MyDefault);
            }

            if (!ShowPrivateVault)
            {
                ignore.Add(PrivateKeyType.PrivateVault);
            }

            cbPrivateKeyType.PopulateLocalized(e => e == PrivateKeyType.NoKey, ignore.ToArray());
        }

        /// <summary>
        /// Walks the rows and selects the first one whose Connection ID matches, ignoring case
        /// through ToUpper, so "abc-1" matches ID "ABC-1". Returns false for a missing model, an
        /// empty ID, an empty list or no match.
        /// </summary>
        private bool SelectVaultOrRepository(string connectionId)
        {
            if (!(cbPrivateKeyConnectionID.Model is Gtk.ListStore store) || string.IsNullOrEmpty(connectionId))
            {
                return false;
            }

            if (store.GetIterFirst(out var iterator))
            {
                do
                {
                    if (((Connection) store.GetValue(iterator, 1)).ID.ToString().ToUpper() != connectionId.ToUpper())
                    {
                        continue;
                    }

                    cbPrivateKeyConnectionID.SetActiveIter(iterator);
                    return true;
                } while (store.IterNext(ref iterator));
            }

            return false;
        }

        /// <summary>
        /// Selects the first row whose stored type equals the argument; returns false when the
        /// model is missing or the type was filtered out by LoadPrivateKeyType, and leaves the
        /// current selection unchanged.
        /// </summary>
        private bool SelectPrivateKeyType(PrivateKeyType type)
        {
            if (!(cbPrivateKeyType.Model is Gtk.ListStore model))
            {
                return false;
            }

            if (model.GetIterFirst(out var iterator))
            {
                do
                {
                    if ((PrivateKeyType) model.GetValue(iterator, 1) != type)
                    {
                        continue;
                    }

                    cbPrivateKeyType.SetActiveIter(iterator);
                    return true;
                } while (model.IterNext(ref iterator));
            }

            return false;
        }

        /// <summary>
        /// Re-applies control states so the passphrase entry follows the checkbox.
        /// </summary>
        private void OnAlwaysPromptForPassphrase(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// The callback receives the chosen paths; an empty or null result does nothing. For File
        /// only the path is stored; for any other type the file's text is read and becomes the
        /// inline key data, and its path is kept.
        /// </summary>
        private void OnBrowsePrivateKeyFile(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.PRIVATE_KEY_FILTER_PRI_PPK_ALL, false, filenames =>
            {
                if (filenames.IsNullOrEmpty())
                {
                    return;
                }

                if (CurrentPrivateKeyType == PrivateKeyType.File)
                {
                    txtPrivateKeyFilename.Text = filenames[0];
                }
                else
                {
                    string keyContent = File.ReadAllText(filenames[0]);

                    // TrimEnd removes every trailing character found in the newline string, not
                    // one newline: with "\n" as the newline, "key\n\n" becomes "key".
                    if (keyContent.EndsWith(Environment.NewLine))
                    {
                        keyContent = keyContent.TrimEnd(Environment.NewLine.ToCharArray());
                    }

                    txtPrivateKeyData.Buffer.Text = keyContent;

                    // The cache is taken from the buffer after it is set, so both hold the same
                    // text.
                    privateKeyData = txtPrivateKeyData.Buffer.Text;
                    privateKeyFileName = filenames[0];
                }

                SetControlStates();
            });
        }

        /// <summary>
        /// Collects every Connection in the repository combo's value column, offers them in a
        /// selection dialog, and on OK with a selection selects the matching combo row by ID.
        /// </summary>
        private void OnBrowsePrivateKeyRepository(object sender, EventArgs args)
        {
            if (!(cbPrivateKeyConnectionID.Model is Gtk.ListStore store))
            {
                return;
            }

            var dialog = new SelectEntryWindow(ConnectionContent.PrivateKey) {HeaderTitle = UIResources.lblPrivateKey};

            var connections = new List<Connection>();

            // Returning false from the Foreach callback tells GTK to keep iterating, so every row
            // is visited.
            store.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, 1) is Connection connection))
                {
                    return false;
                }

                connections.Add(connection);

                return false;
            });

            dialog.LoadConnectionList(connections.ToArray());

            try
            {
                if (dialog.Run() != (int)Gtk.ResponseType.Ok || dialog.SelectedConnection == null)
                {
                    return;
                }

                // The result is not checked: the chosen ID came from this same list, so a match is
                // expected.
                this.SelectVaultOrRepository(dialog.SelectedConnection.ID.ToString());
            }
            finally
            {
                // The dialog is disposed on every path, including the early return on cancel.
                dialog.Dispose();
            }
        }

        private void OnEditPersonalPrivateKey(object sender, EventArgs args)
        {
            // Opens the personal private key editor for the engine that owns the loaded
            // connection, or the default engine.
            ActionService.EditMyPersonalPrivateKey(EngineCurrencyManager.EngineOrDefault(loadedConnection));
        }

        /// <summary>
        /// Replaces the inline key only when the generator closes with OK and reports that a key
        /// was made; any other outcome leaves the current data as it was.
        /// </summary>
        private void OnGenerateKey(object sender, EventArgs args)
        {
            var dialog = new SSHKeyGeneratorWindow(this.loadedConnection);

            try
            {
                if (dialog.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                if (!dialog.PrivateKeyGenerated)
                {
                    return;
                }

                txtPrivateKeyData.Buffer.Text = dialog.PrivateKeyText;
                privateKeyData = txtPrivateKeyData.Buffer.Text;
                // The generated key has no source file, so any earlier path is dropped.
                privateKeyFileName = string.Empty;
            }
            finally
            {
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Asks for confirmation only when key data exists; with nothing stored it clears at once.
        /// Clearing empties the buffer and both cached fields.
        /// </summary>
        private void OnPrivateKeyClear(object sender, EventArgs args)
        {
            if (!string.IsNullOrEmpty(privateKeyData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations))
            {
                return;
            }

            txtPrivateKeyData.Buffer.Clear();
            privateKeyData = string.Empty;
            privateKeyFileName = string.Empty;
        }

        /// <summary>
        /// Same confirmation rule as clear; the clipboard text replaces the buffer and the cache,
        /// and the source path is dropped.
        /// </summary>
        private void OnPrivateKeyPaste(object sender, EventArgs args)
        {
            if (!string.IsNullOrEmpty(privateKeyData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations))
            {
                return;
            }

            txtPrivateKeyData.Buffer.Text = ClipboardManager.GetText(ClipboardManager.Selection.Clipboard);
            privateKeyData = txtPrivateKeyData.Buffer.Text;
            privateKeyFileName = string.Empty;
        }

        /// <summary>
        /// The repository list depends on the new type, so it is rebuilt before control states are
        /// applied.
        /// </summary>
        private void OnPrivateKeyTypeChange(object sender, EventArgs args)
        {
            LoadPrivateKeySessionList();
            this.SetControlStates();
        }

        /// <summary>
        /// Opens the viewer only when the cached flag allows it and key data exists; the dialog
        /// shows the cached data, not the text view's placeholder.
        /// </summary>
        private void OnPrivateKeyView(object sender, EventArgs args)
        {
            if (this.canPressViewPrivateKey)
            {
                if (string.IsNullOrEmpty(privateKeyData))
                {
                    return;
                }

                var dialog = new ShowPrivateKeyWindow { PrivateKeyData = privateKeyData };
                dialog.Run();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// If the generator returns null or empty, the current passphrase stays unchanged.
        /// </summary>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string password = UIManager.ShowPasswordGenerator();
            txtPrivateKeyPassPhrase.Password = !string.IsNullOrEmpty(password) ? password : txtPrivateKeyPassPhrase.Password;
        }
    }
}
