/*
 * Form section for a data source's private vault settings: the vault connection type and, for a
 * specific file, its name and master key. LoadDataSource fills the widgets from a data source, and
 * SaveDataSource writes them back; the chosen connection type decides which values are kept and
 * which are blanked. SetControlStates shows the file widgets only for the specific-file type and
 * greys out the key when the user is to be asked for it each time. It runs after loading and
 * whenever the type or the ask-each-time box changes. ValidateDataSource checks the file name and
 * may append the .dod extension, so it has to run before a save for that name to be stored.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.DataSources
{
    public class PrivateVaultDataSourceView : Grid
    {
        #region Widgets

        [UI] private readonly Image imgPrivateVault = null;
        [UI] private readonly Label lblMasterKey = null;
        [UI] private readonly Entry txtFilename = null;
        [UI] private readonly CheckButton ckbAlwaysAskMasterKey = null;
        [UI] private readonly ComboBox cbConnectionType = null;
        /// <summary>
        /// Column 1 of this store holds the enum value that CurrentConnectionType reads.
        /// </summary>
        [UI] private readonly ListStore connectionTypeStore = null;
        /// <summary>
        /// The widgets in this size group are the ones shown only for the specific-file type.
        /// </summary>
        [UI] private readonly SizeGroup sgConnectionType = null;

        private readonly PasswordEntry txtMasterKey;

        #endregion

        public PrivateVaultDataSourceView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>The other version's form: the view reads no data source of its own.</summary>
        public PrivateVaultDataSourceView() : this(null)
        {
        }

        /// <summary>
        /// The widgets stay empty until LoadDataSource is called.
        /// </summary>
        private PrivateVaultDataSourceView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(PrivateVaultDataSourceView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The master key entry wraps a layout object and is created after Autoconnect.
            txtMasterKey = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtMasterKey)));
        }

        #region Properties

        /// <summary>
        /// Reads the enum from column 1 of the active combo row. With no active row it falls back
        /// to Default.
        /// </summary>
        private PrivateVaultConnectionType CurrentConnectionType
        {
            get
            {
                if (cbConnectionType.GetActiveIter(out var iter))
                {
                    return (PrivateVaultConnectionType)this.connectionTypeStore.GetValue(iter, 1);
                }

                return PrivateVaultConnectionType.Default;
            }
        }
        #endregion

        #region Methods

        #region Data Sources

        /// <summary>
        /// For SpecificFile the file name is kept, and the master key is stored only when the user
        /// is not asked each time. For other types the file name, prompt flag and key are blanked.
        /// For example, SpecificFile with the box checked stores the file name, a prompt flag of
        /// true and an empty key.
        /// </summary>
        public void SaveDataSource(BaseConnectionDataSource connectionDataSource)
        {
            PrivateVaultConnectionType vaultType = CurrentConnectionType;

            connectionDataSource.PrivateVaultConnectionType = vaultType;
            connectionDataSource.PrivateVaultConnectionType = vaultType;

            connectionDataSource.PrivateVaultFileName = (vaultType == PrivateVaultConnectionType.SpecificFile) ?
                    txtFilename.Text : string.Empty;

            connectionDataSource.PrivateVaultPromptForMasterKeyPassword = (vaultType == PrivateVaultConnectionType.SpecificFile)
                && ckbAlwaysAskMasterKey.Active;

            connectionDataSource.PrivateVaultMasterKeyPassword = (vaultType == PrivateVaultConnectionType.SpecificFile) && !ckbAlwaysAskMasterKey.Active
                ? txtMasterKey.Password
                : string.Empty;

            // UserPrivateVault makes the source point to itself as its user vault; every other
            // type clears that link.
            connectionDataSource.UserVaultDataSource = (vaultType == PrivateVaultConnectionType.UserPrivateVault) ? connectionDataSource : null;
        }

        public void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            imgPrivateVault.Pixbuf = ImageResources.GetSectionImage(SvgNames.Backup).ToPixbuf();

            txtFilename.Text = connectionDataSource.PrivateVaultFileName;

            txtMasterKey.Password = connectionDataSource.PrivateVaultMasterKeyPassword;
            ckbAlwaysAskMasterKey.Active = connectionDataSource.PrivateVaultPromptForMasterKeyPassword;

            // The predicate selects the row whose value matches the stored connection type.
            cbConnectionType.PopulateLocalized<PrivateVaultConnectionType>(value => value == connectionDataSource.PrivateVaultConnectionType,
                new[]
                {
                    PrivateVaultConnectionType.Disable,
                    PrivateVaultConnectionType.UserPrivateVault
                });

            // Runs after the combo is filled so that visibility follows the selected type.
            SetControlStates();
        }

        public void SetControlStates()
        {
            PrivateVaultConnectionType vaultType = CurrentConnectionType;

            // Every widget in the size group is shown for SpecificFile and hidden otherwise.
            sgConnectionType.Widgets.ForEach(widget => widget.Visible = vaultType == PrivateVaultConnectionType.SpecificFile);

            // The key entry and its label are disabled while the user is asked for the key each
            // time.
            txtMasterKey.Sensitive = !ckbAlwaysAskMasterKey.Active;
            lblMasterKey.Sensitive = !ckbAlwaysAskMasterKey.Active;
        }

        /// <summary>
        /// Only SpecificFile is checked; every other type passes.
        /// </summary>
        public bool ValidateDataSource()
        {
            if (CurrentConnectionType == PrivateVaultConnectionType.SpecificFile)
            {
                if (string.IsNullOrEmpty(txtFilename.Text))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheFilenameIsRequired);
                    return false;
                }

                if (!ValidationUtils.IsValidFileName(txtFilename.Text))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheFileNameIsInvalid);
                    return false;
                }

                // This check is case-sensitive and appends in place, so "vault" becomes
                // "vault.dod".
                if (!txtFilename.Text.EndsWith(".dod"))
                {
                    txtFilename.Text += ".dod";
                }
            }

            return true;
        }

        #endregion

        #region Events

        private void OnAlwaysAskMasterKeyToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnConnectionTypeChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnFilenameBrowse(object sender, EventArgs args)
        {
            // Needs a logged-in cloud session and prompts a login when there is none. If the login
            // fails the handler returns and the field is unchanged.
            if (!CloudManager.IsLogged && !CloudManager.Login(false, false))
            {
                return;
            }

            var dataSourceInfoList = CloudManager.WebProxy.GetDriveDataSources();
            var items = new System.Collections.Generic.List<string>();

            // A null list still opens the selector, just with no items.
            if (dataSourceInfoList != null)
            {
                foreach (RDMODriveDataSourceInfo dataSourceInfo in dataSourceInfoList)
                {
                    // Drive names arrive URL-encoded and are decoded before they are shown.
                    string dataSourceInfoName = System.Web.HttpUtility.UrlDecode(dataSourceInfo.Name);
                    items.Add(dataSourceInfoName);
                }
            }

            var selectWindow = new OnlineDriveSelectorWindow(items.ToArray());

            try
            {
                if (selectWindow.Run() == (int)ResponseType.Accept)
                {
                    // Appends .dod unless the picked name already ends with it, ignoring case
                    // here.
                    this.txtFilename.Text = selectWindow.DataSourceInfoName + (selectWindow.DataSourceInfoName.EndsWith(".dod", StringComparison.CurrentCultureIgnoreCase) ? string.Empty : ".dod");
                }
            }
            finally
            {
                // The selector is disposed whether or not a file was chosen.
                selectWindow.Dispose();
            }
        }

        #endregion
        #endregion
    }
}
