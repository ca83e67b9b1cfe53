/*
 * Edits a data source's offline-mode settings in a builder-loaded panel. The constructor reads the
 * editable settings once and fills the widgets, hiding the options the data source's security does
 * not support. Save copies every widget back into the given settings object, but only if an
 * offline mode is selected. Two signal handlers keep the panel consistent while the user edits it:
 * one caps the notification value at the expiration value, and the other hides or disables the
 * expiration, notification and document-size controls when offline mode is Disabled.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    public class OfflineSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Column indexes into storeOfflineMode; the value column holds the OfflineMode enum that
        /// Save and OnOfflineModeChange cast back from each row.
        /// </summary>
        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

#pragma warning disable 649
        /// <summary>
        /// These fields stay null until builder.Autoconnect binds them by name in the private
        /// constructor.
        /// </summary>
        [Builder.Object] private readonly ScrolledWindow scrolledWindowWarning;
        [Builder.Object] private readonly Box boxExpiration;
        [Builder.Object] private readonly Box boxNotification;
        [Builder.Object] private readonly Box boxCredentialWarning;
        [Builder.Object] private readonly Box boxTwoFactorWarning;
        [Builder.Object] private readonly ComboBox cbOfflineMode;
        [Builder.Object] private readonly ListStore storeOfflineMode;
        [Builder.Object] private readonly SpinButton sbExpiration;
        [Builder.Object] private readonly SpinButton sbNotification;
        [Builder.Object] private readonly CheckButton chkPromptRefreshAllVaultsOnStartup;
        [Builder.Object] private readonly CheckButton chkPromptForCredentialsBeforeGoingOffline;
        [Builder.Object] private readonly CheckButton chkPromptForTwoFactorBeforeGoingOffline;
        [Builder.Object] private readonly CheckButton chkRefreshBeforeCopyFromEntry;
        [Builder.Object] private readonly CheckButton chkRefreshBeforeEditEntry;
        [Builder.Object] private readonly CheckButton chkRefreshBeforeExecuteEntry;
        [Builder.Object] private readonly CheckButton chkRefreshBeforeViewPassword;
        [Builder.Object] private readonly Frame frmDocuments;
        [Builder.Object] private readonly SpinButton sbMaximumDocSize;
#pragma warning restore 649

        private readonly InfoTextView credentialWarning;
        private readonly InfoTextView twoFactorWarning;

        public OfflineSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// The public constructor supplies a fresh builder; the base receives the
        /// "OfflineSystemSettingsView" root object from that builder as this panel's widget.
        /// </summary>
        private OfflineSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("OfflineSystemSettingsView"))
        {
            // Autoconnect must run first, because every following line dereferences builder-bound
            // fields.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BaseConnectionDataSource dataSource = this.Engine.DataSource;

            // Both warnings are created in code rather than by the builder, then placed into the
            // builder's placeholder boxes.
            this.credentialWarning = new InfoTextView { Text = dataSource.Security.OfflinePasswordValidationWarning };
            this.twoFactorWarning = new InfoTextView { Text = UIResources.lblPromptForTwoFactorWarning };
            this.boxCredentialWarning.Add(credentialWarning);
            this.boxTwoFactorWarning.Add(twoFactorWarning);

            DataSourceSettings settings = dataSource.GetEditDataSourceSettings();
            // The chained assignment ties the credential checkbox and the warning scroll area to
            // the same flag, so both are shown or hidden together.
            this.chkPromptForCredentialsBeforeGoingOffline.Visible = this.scrolledWindowWarning.Visible = dataSource.Security.IsOfflinePasswordValidationSupported;
            // An empty or null warning from the data source hides only the credential text, while
            // its scroll area keeps the visibility set on the line above.
            this.credentialWarning.Visible = !String.IsNullOrEmpty(this.credentialWarning.Text);
            this.chkPromptForTwoFactorBeforeGoingOffline.Visible = dataSource.Security.IsOfflineTwoFactorSupported;
            // The two-factor warning appears only when the server cannot enforce two-factor
            // itself.
            this.twoFactorWarning.Visible = !dataSource.Security.IsTwoFactorServerSideSupported;
            this.chkPromptRefreshAllVaultsOnStartup.Visible = dataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported;
            // Fills the mode combo and selects the entry whose value equals the stored
            // OfflineMode.
            WidgetUtils.PopulateLocalized(this.cbOfflineMode, value => value == settings.OfflineMode, new[] { OfflineMode.Inherited }, null);
            this.sbExpiration.Value = settings.OfflineModeExpiration;
            this.chkPromptRefreshAllVaultsOnStartup.Active = settings.PromptRefreshAllVaultsOnStartup;
            this.chkPromptForCredentialsBeforeGoingOffline.Active = settings.PromptForOfflinePassword == PromptForOfflinePassword.Enabled;
            this.chkPromptForTwoFactorBeforeGoingOffline.Active = settings.PromptForTwoFactorBeforeGoingOffline;
            this.sbNotification.Value = settings.OfflineModeExpirationNotification;
            this.sbMaximumDocSize.Value = settings.OfflineModeDocumentSyncMaximumFileSize;
            this.chkRefreshBeforeCopyFromEntry.Active = settings.RefreshBeforeCopyFromEntry;
            this.chkRefreshBeforeEditEntry.Active = settings.RefreshBeforeEditEntry;
            this.chkRefreshBeforeExecuteEntry.Active = settings.RefreshBeforeExecuteEntry;
            this.chkRefreshBeforeViewPassword.Active = settings.RefreshBeforeViewPassword;
        }

        /// <summary>
        /// Returns false with settings untouched when no mode is selected, since the early return
        /// comes before any assignment; otherwise it writes all eleven fields and returns true.
        /// </summary>
        public override bool Save(DataSourceSettings settings)
        {
            TreeIter tr;
            if (!this.cbOfflineMode.GetActiveIter(out tr))
            {
                return false;
            }

            // Reads the enum from the selected row's value column rather than from the displayed
            // text.
            settings.OfflineMode = ((OfflineMode)this.storeOfflineMode.GetValue(tr, COMBO_BOX_VALUE));
            settings.OfflineModeExpiration = sbExpiration.ValueAsInt;
            settings.PromptRefreshAllVaultsOnStartup = this.chkPromptRefreshAllVaultsOnStartup.Active;
            // Maps the checkbox back to the two-state enum, so an unchecked box is always saved as
            // Disabled.
            settings.PromptForOfflinePassword = this.chkPromptForCredentialsBeforeGoingOffline.Active ? PromptForOfflinePassword.Enabled : PromptForOfflinePassword.Disabled;
            settings.PromptForTwoFactorBeforeGoingOffline = this.chkPromptForTwoFactorBeforeGoingOffline.Active;
            settings.OfflineModeExpirationNotification = this.sbNotification.ValueAsInt;
            settings.OfflineModeDocumentSyncMaximumFileSize = this.sbMaximumDocSize.ValueAsInt;
            settings.RefreshBeforeCopyFromEntry = this.chkRefreshBeforeCopyFromEntry.Active;
            settings.RefreshBeforeEditEntry = this.chkRefreshBeforeEditEntry.Active;
            settings.RefreshBeforeExecuteEntry = this.chkRefreshBeforeExecuteEntry.Active;
            settings.RefreshBeforeViewPassword = this.chkRefreshBeforeViewPassword.Active;

            return true;
        }

        /// <summary>
        /// Keeps the notification lead time from exceeding the expiration. For example, if
        /// expiration is set to 7, the notification spin button's maximum becomes 7.
        /// </summary>
        private void OnExpirationChanged(object sender, EventArgs args)
        {
            this.sbNotification.Adjustment.Upper = this.sbExpiration.ValueAsInt;
        }

        /// <summary>
        /// Does nothing when no row is active, leaving the controls as they were.
        /// </summary>
        private void OnOfflineModeChange(object sender, EventArgs args)
        {
            TreeIter tr;
            if (!this.cbOfflineMode.GetActiveIter(out tr))
            {
                return;
            }

            var offlineMode = (OfflineMode)this.storeOfflineMode.GetValue(tr, COMBO_BOX_VALUE);

            // Only the Disabled mode hides the expiration box and the documents frame and makes
            // the notification and document-size controls insensitive; every other mode shows and
            // enables them.
            this.boxExpiration.Visible = offlineMode != OfflineMode.Disabled;
            this.boxNotification.Sensitive = offlineMode != OfflineMode.Disabled;
            this.frmDocuments.Visible = offlineMode != OfflineMode.Disabled;
            this.sbMaximumDocSize.Sensitive = offlineMode != OfflineMode.Disabled;
        }
    }
}
