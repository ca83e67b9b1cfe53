/*
 * A GTK settings page for offline mode: which offline mode is used, its expiration and
 * notification periods, the maximum synchronised document size, and refresh-before-use and prompt
 * options. The constructor binds the widgets, adds two warning texts built in code to placeholder
 * boxes, and shows or hides options according to the capabilities reported by dataSource.Security.
 * It then loads the stored values directly, without a separate load method. Save fails when no
 * offline mode is selected in the combo box and otherwise writes every control back. Two handlers
 * keep the page consistent: one caps the notification spin button at the expiration value, and one
 * shows or enables the expiration and document controls only for modes other than Disabled.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class OfflineSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Column layout of storeOfflineMode: the displayed name and the OfflineMode enum value.
        /// Save and OnOfflineModeChange read the value column.
        /// </summary>
        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;
        
        [UI] private readonly ScrolledWindow scrolledWindowWarning;
        [UI] private readonly Box boxExpiration;
        [UI] private readonly Box boxNotification;
        [UI] private readonly Box boxCredentialWarning;
        [UI] private readonly Box boxTwoFactorWarning;
        [UI] private readonly ComboBox cbOfflineMode;
        [UI] private readonly ListStore storeOfflineMode;
        [UI] private readonly SpinButton sbExpiration;
        [UI] private readonly SpinButton sbNotification;
        [UI] private readonly CheckButton chkPromptRefreshAllVaultsOnStartup;
        [UI] private readonly CheckButton chkPromptForCredentialsBeforeGoingOffline;
        [UI] private readonly CheckButton chkPromptForTwoFactorBeforeGoingOffline;
        [UI] private readonly CheckButton chkRefreshBeforeCopyFromEntry;
        [UI] private readonly CheckButton chkRefreshBeforeEditEntry;
        [UI] private readonly CheckButton chkRefreshBeforeExecuteEntry;
        [UI] private readonly CheckButton chkRefreshBeforeViewPassword;
        [UI] private readonly Frame frmDocuments;
        [UI] private readonly SpinButton sbMaximumDocSize;
        
        /// <summary>
        /// The two warning views are created in code rather than by the builder, and are placed
        /// into boxCredentialWarning and boxTwoFactorWarning.
        /// </summary>
        private readonly InfoTextView credentialWarning;
        private readonly InfoTextView twoFactorWarning;

        public OfflineSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        OfflineSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("OfflineSystemSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // The credential warning text comes from the data source, so it may be empty. The line
            // checking its visibility handles that case.
            this.credentialWarning = new InfoTextView {Text = dataSource.Security.OfflinePasswordValidationWarning};
            this.twoFactorWarning = new InfoTextView {Text = UIResources.lblPromptForTwoFactorWarning};

            this.boxCredentialWarning.Add(this.credentialWarning);
            this.boxTwoFactorWarning.Add(this.twoFactorWarning);

            var settings = dataSource.GetEditDataSourceSettings();

            // The chained assignment gives the credential checkbox and the warning scroll area the
            // same visibility, shown only when offline password validation is supported.
            this.chkPromptForCredentialsBeforeGoingOffline.Visible = this.scrolledWindowWarning.Visible =
                dataSource.Security.IsOfflinePasswordValidationSupported;
            this.credentialWarning.Visible = !string.IsNullOrEmpty(this.credentialWarning.Text);
            this.chkPromptForTwoFactorBeforeGoingOffline.Visible = dataSource.Security.IsOfflineTwoFactorSupported;
            // The two-factor warning is shown when server-side two-factor is not supported, the
            // inverse of a capability flag.
            this.twoFactorWarning.Visible = !dataSource.Security.IsTwoFactorServerSideSupported;
            this.chkPromptRefreshAllVaultsOnStartup.Visible = dataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported;

            // The entry equal to the stored mode is preselected.
            WidgetUtils.PopulateLocalized<OfflineMode>(cbOfflineMode, value => value == settings.OfflineMode);
            // Expiration is assigned before the notification value. OnExpirationChanged, when it
            // runs, raises or lowers the notification spin button's upper bound to this value.
            this.sbExpiration.Value = settings.OfflineModeExpiration;
            this.chkPromptRefreshAllVaultsOnStartup.Active = settings.PromptRefreshAllVaultsOnStartup;
            // Only PromptForOfflinePassword.True checks the box; every other value leaves it
            // unchecked.
            this.chkPromptForCredentialsBeforeGoingOffline.Active = settings.PromptForOfflinePassword == PromptForOfflinePassword.True;
            this.chkPromptForTwoFactorBeforeGoingOffline.Active = settings.PromptForTwoFactorBeforeGoingOffline;
            this.sbNotification.Value = settings.OfflineModeExpirationNotification;
            this.sbMaximumDocSize.Value = settings.OfflineModeDocumentSyncMaximumFileSize;
            this.chkRefreshBeforeCopyFromEntry.Active = settings.RefreshBeforeCopyFromEntry;
            this.chkRefreshBeforeEditEntry.Active = settings.RefreshBeforeEditEntry;
            this.chkRefreshBeforeExecuteEntry.Active = settings.RefreshBeforeExecuteEntry;
            this.chkRefreshBeforeViewPassword.Active = settings.RefreshBeforeViewPassword;
        }
        
        /// <summary>
        /// Returns false without writing anything when the combo box has no active row. Otherwise
        /// all fields are written and it returns true.
        /// </summary>
        public override bool Save(DataSourceSettings settings)
        {
            if (!this.cbOfflineMode.GetActiveIter(out var iter))
            {
                return false;
            }

            settings.OfflineMode = (OfflineMode) this.storeOfflineMode.GetValue(iter, COMBO_BOX_VALUE);
            // ValueAsInt turns the spin button's double into an int before storing.
            settings.OfflineModeExpiration = this.sbExpiration.ValueAsInt;
            settings.PromptRefreshAllVaultsOnStartup = this.chkPromptRefreshAllVaultsOnStartup.Active;
            settings.PromptForOfflinePassword = this.chkPromptForCredentialsBeforeGoingOffline.Active
                ? PromptForOfflinePassword.True
                : PromptForOfflinePassword.False;
            settings.PromptForTwoFactorBeforeGoingOffline = this.chkPromptForTwoFactorBeforeGoingOffline.Active;
            settings.OfflineModeExpirationNotification = this.sbNotification.ValueAsInt;
            settings.OfflineModeDocumentSyncMaximumFileSize = this.sbMaximumDocSize.ValueAsInt;
            settings.RefreshBeforeCopyFromEntry = this.chkRefreshBeforeCopyFromEntry.Active;
            settings.RefreshBeforeEditEntry = this.chkRefreshBeforeEditEntry.Active;
            settings.RefreshBeforeExecuteEntry = this.chkRefreshBeforeExecuteEntry.Active;
            settings.RefreshBeforeViewPassword = this.chkRefreshBeforeViewPassword.Active;

            return true;
        }

        void OnExpirationChanged(object sender, System.EventArgs args)
        {
            // Keeps the notification period from exceeding the expiration. For example, an
            // expiration of 30 sets the notification's upper limit to 30.
            this.sbNotification.Adjustment.Upper = this.sbExpiration.ValueAsInt;
        }

        /// <summary>
        /// Runs when the combo box selection changes. It does nothing if no row is active.
        /// </summary>
        void OnOfflineModeChange(object sender, System.EventArgs args)
        {
            if (!this.cbOfflineMode.GetActiveIter(out var iter))
            {
                return;
            }

            var offlineMode = (OfflineMode) this.storeOfflineMode.GetValue(iter, COMBO_BOX_VALUE);
            // Any mode other than Disabled counts as enabled. The expiration box and documents
            // frame are hidden for Disabled, while the notification box is only greyed out and
            // stays visible.
            var visible = offlineMode != OfflineMode.Disabled;

            this.boxExpiration.Visible = visible;
            this.boxNotification.Sensitive = visible;

            this.frmDocuments.Visible = visible;
            this.sbMaximumDocSize.Sensitive = visible;
        }
    }
}
