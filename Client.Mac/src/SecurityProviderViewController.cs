/*
 * Dialog page that shows the active security provider and the available ones as KVO-compliant
 * properties for nib bindings. Initialize builds Provider from
 * Kernel.SecurityProviderService.Providers, filtering out some built-in instances, and selects as
 * current the model wrapping the instance the service returns for an empty name. Edit mode is a
 * flag: Edit saves the current provider into securityProvider and Cancel restores it. AwakeFromNib
 * makes the dialog close-only and picks the tab from the data source type. Migration only shows a
 * not-supported message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(SecurityProviderViewController))]
    public class SecurityProviderViewController : BaseViewController
    {
        public SecurityProviderViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SecurityProviderViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Keeps the data source so AwakeFromNib can choose the tab from its type.
        /// </summary>
        public SecurityProviderViewController(BaseConnectionDataSource dataSource)
            : base(nameof(SecurityProviderViewController), NSBundle.MainBundle)
        {
            dataSourceField = dataSource;
        }

        public SecurityProviderViewController()
            : base(nameof(SecurityProviderViewController), NSBundle.MainBundle)
        { }

        [Outlet]
        NSTabViewItem deprecatedTab { get; set; }

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        [Outlet]
        NSTabViewItem providerTab { get; set; }

        [Outlet]
        NSTabView providerTabView { get; set; }

        [Action("butCancelChangeClick:")]
        void ButtonCancelChangeClick(NSObject obj)
        {
            // Restores the provider saved when editing began, then leaves edit mode; the setter
            // refreshes the derived name and description.
            CurrentSecurityProvider = securityProvider;
            EnableSecurityProviderChange(false);
        }

        [Action("butEditSecuritySettingsClick:")]
        void ButtonEditSecuritySettingsClick(NSObject obj)
        {
            // Saves the current provider before edit mode is turned on, so Cancel can put it back.
            securityProvider = CurrentSecurityProvider;
            EnableSecurityProviderChange(true);
        }

        [Action("butHelpClick:")]
        void ButtonHelpClick(NSObject obj)
        {
            TrackingManager.OpenUrl(RdmConstants.KnowledgeBasePasswordSecuritySettings);
        }

        [Action("butMigrateClick:")]
        void ButtonMigrateClick(NSObject obj)
        {
            // Migration does nothing but show a not-supported message.
            Kernel.UIService.ShowMessage(MsgResources.NotSupportedOnMac);
        }

        #region clear_binding

        void ClearBinding()
        {
            // Disposes and nulls each outlet that is still set, so a repeated call does nothing.
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (providerTabView != null)
            {
                providerTabView.Dispose();
                providerTabView = null;
            }

            if (providerTab != null)
            {
                providerTab.Dispose();
                providerTab = null;
            }

            if (deprecatedTab != null)
            {
                deprecatedTab.Dispose();
                deprecatedTab = null;
            }

        }

        #endregion

        #region "Properties"

        new public SecurityProviderView View
        {
            get { return (SecurityProviderView)base.View; }
        }

        [Export("currentSecurityProvider")]
        BaseSecurityProviderModel CurrentSecurityProvider
        {
            get { return currentSecurityProvider; }
            set
            {
                WillChangeValue("currentSecurityProvider");
                currentSecurityProvider = value;
                // Name falls back to lblNone and description to empty when the provider is null;
                // both go through their own properties, so each raises its own KVO notification
                // inside the currentSecurityProvider one.
                currentSecurityProviderName = currentSecurityProvider != null ? currentSecurityProvider.Name : UIResources.lblNone;
                currentSecurityProviderDescription = currentSecurityProvider == null ? string.Empty : currentSecurityProvider.BaseSecurityProviderDescription;
                DidChangeValue("currentSecurityProvider");
            }
        }

        [Export("currentSecurityProviderDescription")]
        string currentSecurityProviderDescription
        {
            get { return currentSecurityProviderDescriptionArg; }
            set
            {
                WillChangeValue("currentSecurityProviderDescription");
                currentSecurityProviderDescriptionArg = value;
                DidChangeValue("currentSecurityProviderDescription");
            }
        }

        [Export("currentSecurityProviderName")]
        string currentSecurityProviderName
        {
            get { return currentSecurityProviderNameArg; }
            set
            {
                WillChangeValue("currentSecurityProviderName");
                currentSecurityProviderNameArg = value;
                DidChangeValue("currentSecurityProviderName");
            }
        }

        [Export("editing")]
        bool Editing
        {
            get { return editingArg; }
            set
            {
                WillChangeValue("editing");
                editingArg = value;
                DidChangeValue("editing");
            }
        }

        [Export("providerMigrationInfo")]
        string ProviderMigrationInfo
        {
            get
            {
                // Read-only: joins the backup warning and the key-regeneration warning with a CRLF
                // line break.
                return MsgResources.MakeSureToBackupTheDatabaseBeforeMigrating + "\r\n" + MsgResources.EncryptionKeysMightNeedToBeRegenerated;
            }          
        }

        /// <summary>
        /// Bindings reach this property through the export key "securityProviders", not its C#
        /// name.
        /// </summary>
        [Export("securityProviders")]
        BaseSecurityProviderModel[] Provider
        {
            get { return provider; }
            set
            {
                WillChangeValue("securityProviders");
                provider = value;
                DidChangeValue("securityProviders");
            }
        }

        #endregion "Properties"

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // When hosted, Cancel is hidden and OK is relabelled Close, so the dialog can only be
            // dismissed.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = UIResources.butClose;
            }

            hvHeaderView.Image = ImageResources.RibbonSecurityProviderLarge;
            hvHeaderView.Title = UIResources.FrmSecurityProvider_WizardTitle;
            // MySql data sources show deprecatedTab; any other type shows providerTab.
            providerTabView.Select(dataSourceField.DataSourceType != DataSourceType.MySql ? providerTab : deprecatedTab);

        }

        protected override void Initialize()
        {
            // Base initialization runs first, then the provider list is built.
            base.Initialize();

            InitializeSecurityProvider();
        }

        void InitializeSecurityProvider()
        {
            // If the service has no provider list, Provider and CurrentSecurityProvider keep their
            // previous values, but edit mode is still switched off below.
            if (Kernel.SecurityProviderService.Providers != null)
            {
                var providers = new List<BaseSecurityProviderModel>();

                foreach (var prov in Kernel.SecurityProviderService.Providers)
                {
                    // Entries that are not BaseSecurityProvider instances are skipped.
                    var providerInternal = prov as BaseSecurityProvider;

                    if (providerInternal == null) continue;
                    // For these three built-in types an entry is kept only if
                    // CreateSecurityProvider for its name returns that very instance (reference
                    // equality); any other instance of the same name is left out.
                    if (providerInternal is NoSecurityProvider || providerInternal is BasicSecurityProvider || providerInternal is SharedPasswordSecurityProviderLegacy)
                    {
                        if (!ReferenceEquals(Kernel.SecurityProviderService.CreateSecurityProvider(providerInternal.Name), providerInternal)) continue;
                    }

                    providers.Add(new BaseSecurityProviderModel(providerInternal));
                }
                // Assigned once through the setter, so a single KVO notification covers the whole
                // list.
                Provider = providers.ToArray();

                // The current provider is the model whose wrapped instance is the same object the
                // service returns for an empty name; if none matches, FirstOrDefault gives null
                // and the name shows lblNone.
                CurrentSecurityProvider = Provider.FirstOrDefault(securityProvider => ReferenceEquals(securityProvider.SecurityProvider, Kernel.SecurityProviderService.CreateSecurityProvider(string.Empty)));
            }

            // Initialization always ends outside edit mode.
            EnableSecurityProviderChange(false);
        }

        void EnableSecurityProviderChange(bool value)
        {
            // Goes through the Editing property, so controls bound to "editing" are notified.
            Editing = value;
        }

        #region variables

        private BaseConnectionDataSource dataSourceField;

        /// <summary>
        /// Snapshot taken by Edit and restored by Cancel.
        /// </summary>
        private BaseSecurityProviderModel securityProvider;

        /// <summary>
        /// Backing field of CurrentSecurityProvider; set it through the property so name,
        /// description and KVO stay in step.
        /// </summary>
        private BaseSecurityProviderModel currentSecurityProvider;

        private string currentSecurityProviderDescriptionArg;

        private string currentSecurityProviderNameArg;

        private bool editingArg;

        private BaseSecurityProviderModel[] provider;

        #endregion
    }
}
