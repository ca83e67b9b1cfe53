/*
 * Edits the private vault settings of a connection data source as a sub-view built without a data
 * source. A host view drives it through LoadDataSource, ValidateDataSource and SaveDataSource. The
 * connection type comes from the active combo row. The filename, the always-ask check box and the
 * master key count only when that type is File. Browsing logs into the cloud when needed, lists
 * drive data sources by URL-decoded name and writes the chosen name back with a .dod extension.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Engines;
using Daldevel.RemoteDesktopManager.Engines.PrivateVault;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Windows.Select;
using System.Web;

namespace Client.Views.DataSources
{
    public class PrivateVaultDataSourceView : BgalvoTecSourceView
    {
        [Builder.Object] private readonly Image imgPrivateVault;
        [Builder.Object] private readonly Label lblMasterKey;
        [Builder.Object] private readonly Entry txtFilename;
        [Builder.Object] private readonly CheckButton ckbAlwaysAskMasterKey;
        [Builder.Object] private readonly ComboBox cbConnectionType;
        [Builder.Object] private readonly ListStore connectionTypeStore;
        [Builder.Object] private readonly SizeGroup sgConnectionType;

        private readonly PasswordEntry txtMasterKey;

        public PrivateVaultDataSourceView() : base(null, GetRelativePath())
        {
            txtMasterKey = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterKey"));
        }

        /// <summary>
        /// Reads column 1 of the combo's store for the active row; with no active row it falls back
        /// to the enum's default value.
        /// </summary>
        private PrivateVaultConnectionType CurrentConnectionType
        {
            get
            {
                if (cbConnectionType.GetActiveIter(out TreeIter iter))
                {
                    return (PrivateVaultConnectionType)connectionTypeStore.GetValue(iter, 1);
                }
                return default(PrivateVaultConnectionType);
            }
        }

        // DataSource

        public void SaveDataSource(BaseConnectionDataSource connectionDataSource)
        {
            PrivateVaultConnectionType privateVaultConnectionType = CurrentConnectionType;
            connectionDataSource.PrivateVaultConnectionType = privateVaultConnectionType;
            connectionDataSource.PrivateVaultConnectionType = privateVaultConnectionType;
            // Non-File types store an empty filename, no prompt and an empty key.
            connectionDataSource.PrivateVaultFileName = privateVaultConnectionType == PrivateVaultConnectionType.File ? txtFilename.Text : string.Empty;
            connectionDataSource.PrivateVaultPromptForMasterKeyPassword = privateVaultConnectionType == PrivateVaultConnectionType.File && ckbAlwaysAskMasterKey.Active;
            // For File, the key is kept only while always-ask is off. For example, File with
            // always-ask on saves prompt true and an empty key, and with always-ask off it saves
            // prompt false and the typed key.
            connectionDataSource.PrivateVaultMasterKeyPassword = privateVaultConnectionType != PrivateVaultConnectionType.File || ckbAlwaysAskMasterKey.Active ? string.Empty : txtMasterKey.Password;
        }

        public void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            LoadEngine(connectionDataSource.Engine);

            imgPrivateVault.Pixbuf = ImageResources.GetSectionImage(SvgNames.Backup).ToPixbuf();

            txtFilename.Text = connectionDataSource.PrivateVaultFileName;
            txtMasterKey.Password = connectionDataSource.PrivateVaultMasterKeyPassword;
            ckbAlwaysAskMasterKey.Active = connectionDataSource.PrivateVaultPromptForMasterKeyPassword;

            // The active row is the one whose value equals the stored connection type.
            cbConnectionType.PopulateLocalized(value => value == connectionDataSource.PrivateVaultConnectionType,
                new[] { PrivateVaultConnectionType.Cloud, PrivateVaultConnectionType.OnlineDrive });

            // Called after the combo is populated, so visibility reflects the selected type.
            SetControlStates();
        }

        public void SetControlStates()
        {
            PrivateVaultConnectionType privateVaultConnectionType = CurrentConnectionType;

            // Each widget in the size group is hidden unless the type is File.
            sgConnectionType.Widgets.ForEach(widget => widget.Visible = privateVaultConnectionType == PrivateVaultConnectionType.File);
            // While always-ask is on, the master key entry and its label are disabled, because
            // SaveDataSource discards the key in that case.
            txtMasterKey.Sensitive = !ckbAlwaysAskMasterKey.Active;
            lblMasterKey.Sensitive = !ckbAlwaysAskMasterKey.Active;
        }

        public bool ValidateDataSource()
        {
            // Only File requires a filename; every other type passes validation.
            if (CurrentConnectionType == PrivateVaultConnectionType.File)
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

                // The extension is appended inside the entry, for example "vault" becomes
                // "vault.dod". This test is case-sensitive, so "vault.DOD" becomes
                // "vault.DOD.dod".
                if (!txtFilename.Text.EndsWith(".dod"))
                {
                    txtFilename.Text += ".dod";
                }
            }

            return true;
        }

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
            // Logs in only when not already logged in; a failed login ends the browse without
            // opening the selector.
            if (!CloudManager.IsLogged && !CloudManager.Login(Engine, false))
                return;

            var remoteDataSources = CloudManager.WebProxy.GetDriveDataSources();
            var datasourceNames = new List<string>();
            // A null listing leaves the selector with no names instead of failing.
            if (remoteDataSources != null)
            {
                foreach (var driveDataSourceInfoBase in remoteDataSources)
                {               
                    // Each name is URL-decoded before it is offered in the selector.
                    string datasourceName = HttpUtility.UrlDecode(driveDataSourceInfoBase.Name);
                    datasourceNames.Add(datasourceName);
                }
            }

            // The using block disposes the dialog on every path.
            using (var dialog = new OnlineDriveSelectorWindow(datasourceNames.ToArray()))
            {
                if (dialog.Run() == (int)ResponseType.Accept)
                {
                    // Only Accept applies the choice. This suffix test ignores case, so "Team.DOD"
                    // is kept as it is and "Team" becomes "Team.dod".
                    txtFilename.Text = dialog.DataSourceInfoName + (dialog.DataSourceInfoName.EndsWith(".dod", StringComparison.CurrentCultureIgnoreCase) ? string.Empty : ".dod");
                }
            }
        }
    }
}
