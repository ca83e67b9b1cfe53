/*
 * Shows the export options dialog and exposes the user's choices as properties for the caller to
 * read. Each Include property combines its checkbox with a capability check, so a checked box has
 * no effect when the data source or role does not allow that content. SetControlStates recomputes
 * which controls are enabled; it runs at construction and again whenever the master key, its
 * toggle or the file version changes, because documentation support depends on the version chosen.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Export
{
    public class SelectExportModeWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the model column that holds the RDMExportVersion value for each combo row.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        
        [Builder.Object] private readonly Label lblExportFileVersion;
#pragma warning disable 649
        [Builder.Object] private readonly CheckButton chkRemoveAllGroups;
        [Builder.Object] private readonly CheckButton chkIncludeCredentials;
        [Builder.Object] private readonly CheckButton chkIncludeDocumentation;
        [Builder.Object] private readonly CheckButton chkIncludeAttachments;
        [Builder.Object] private readonly CheckButton chkExcludeShortcuts;
#pragma warning restore 649
        [Builder.Object] private readonly CheckButton chkUseMasterKey;
        [Builder.Object] private readonly CheckButton chkRememberFavorites;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly SizeGroup sgMasterKey;
        [Builder.Object] private readonly ComboBox cbExportFileVersion;
        
        private readonly PasswordEntry txtMasterKey;

        /// <summary>
        /// Creates its own builder; the private constructor loads the dialog and its widgets from
        /// that builder.
        /// </summary>
        public SelectExportModeWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectExportModeWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectExportModeWindow)))
        {
            // Autoconnect fills the Builder.Object fields, so it must run before any field is used
            // below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var butVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butVisibility"));
            txtMasterKey = new PasswordEntry(builder.GetRawOwnedObject("txtMasterKey"), builder.GetObject("butVisibility") as Button);
            
            // Lists the localized versions and preselects RDMV2.
            cbExportFileVersion.PopulateLocalized<RDMExportVersion>(value => value == RDMExportVersion.RDMV2);
            // Runs before the Changed handler is attached, so setting up the combo does not
            // trigger a second pass.
            SetControlStates();

            cbExportFileVersion.Changed += OnCbExportFileVersionChanged;
        }

        public string MasterKey
        {
            get
            {
                // Returns an empty string when the master key box is unchecked, even if a key was
                // typed.
                if (chkUseMasterKey.Active == false)
                {
                    return string.Empty;
                }
                return txtMasterKey.Password;
            }
        }

        public bool CanExcludeShortcuts
        {
            set => chkExcludeShortcuts.Visible = value;
        }

        /// <summary>
        /// Stays false while attachments are unsupported or disallowed, even if the box is checked.
        /// </summary>
        public bool IncludeAttachments => chkIncludeAttachments.Active && CanExportAttachments;
        
        public bool IncludeCredentials => chkIncludeCredentials.Active && CanExportCredentials;

        public  bool IncludeDocumentation => chkIncludeDocumentation.Active && CanExportDocumentation;
        
        public bool IncludeFavorite => chkRememberFavorites.Active;

        public bool ExcludeShortcuts => chkExcludeShortcuts.Active;
        
        public RDMExportVersion ExportFileVersion
        {
            get
            {
                if (cbExportFileVersion.GetActiveIter(out TreeIter iter))
                {
                    // Casts the value stored in column 1 of the active row back to the enum.
                    return (RDMExportVersion) cbExportFileVersion.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                
                // With no active row, the default is RDMV2, matching the preselected entry.
                return RDMExportVersion.RDMV2;
            }
        }

        public bool RemoveAllFolders => chkRemoveAllGroups.Active;
        
        private bool CanExportCredentials => ConnectionManager.IsReady && (Engine.Role.CanExport || PrivateConnectionManager.IsCurrent);

        private bool CanExportAttachments => Engine.DataSource.Attachment.IsSupported && Engine.DataSourceSettings.AllowAttachments;
        
        /// <summary>
        /// Choosing RDMV1 turns this off, and with it IncludeDocumentation; this is why a version
        /// change reruns SetControlStates.
        /// </summary>
        private bool CanExportDocumentation => Engine.DataSource.Handbook.IsSupported && !OfflineManager.IsOffline && ExportFileVersion != RDMExportVersion.RDMV1; // Not supported on RDMV1;

        private void SetControlStates()
        {
            chkIncludeCredentials.Sensitive = CanExportCredentials;

            // Enables or disables every widget in the master key size group together with the
            // toggle.
            sgMasterKey.Widgets.ForEach(widget => { widget.Sensitive = chkUseMasterKey.Active; });

            // OK is blocked only when a master key is requested but left empty; for example,
            // checked with an empty key disables OK, and unchecked enables it.
            butOk.Sensitive = !chkUseMasterKey.Active || !string.IsNullOrEmpty(txtMasterKey.Password);
            chkIncludeDocumentation.Sensitive = CanExportDocumentation;
            chkIncludeAttachments.Sensitive = CanExportAttachments;
        }

        private void OnMasterKeyChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnUseMasterKeyToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }
        
        private void OnCbExportFileVersionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
        
        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            // An empty result, as when the generator is dismissed, leaves the current key
            // unchanged.
            if (string.IsNullOrEmpty(password) == false)
            {
                txtMasterKey.Password = password;
            }
        }
        
    }
}
