/*
 * Shows which security provider a data source uses and lets the user switch an editing state
 * around it. The data-source constructor builds SecurityProviders from
 * Kernel.SecurityProviderService, picks the entry whose name matches the data source settings, and
 * turns editing off. CurrentSecurityProvider holds the displayed choice and keeps the exported
 * name and description in step with it. _currentSecurityProvider keeps the value saved when
 * editing starts, so CancelChange can restore it. AwakeFromNib sets up the host buttons and picks
 * a tab by data source type; migration only reports that it is not supported.
 */
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System.Linq;
using System.Collections.Generic;
using System;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SecurityProviderViewController : BaseViewController
    {
        #region Variables

        /// <summary>
        /// Set only by the data-source constructor; read in AwakeFromNib and
        /// CreateSecurityProviders.
        /// </summary>
        private BaseConnectionDataSource _dataSource;
        /// <summary>
        /// Value saved by EditChange and restored by CancelChange; it is not what the UI shows.
        /// </summary>
        private BaseSecurityProviderModel _currentSecurityProvider;
        /// <summary>
        /// Backs the exported currentSecurityProvider key, which holds the provider currently
        /// displayed.
        /// </summary>
        private BaseSecurityProviderModel _newSecurityProvider;
        private string _currentSecurityProviderDescription;
        private string _currentSecurityProviderName;
        private bool _editing;
        private BaseSecurityProviderModel[] _securityProviders;

        #endregion

        #region Constructors

        public SecurityProviderViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityProviderViewController(NSCoder coder) : base(coder)
        {
        }

        public SecurityProviderViewController(BaseConnectionDataSource dataSource) : base("SecurityProviderView", NSBundle.MainBundle)
        {
            _dataSource = dataSource;
            CreateSecurityProviders();
        }

        public SecurityProviderViewController() : base("SecurityProviderView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties

        public new SecurityProviderView View
        {
            get { return (SecurityProviderView)base.View; }
        }

        /// <summary>
        /// Setting it also updates the name and description inside the same will/did pair. For
        /// example, null yields the None label and an empty description.
        /// </summary>
        [Export("currentSecurityProvider")]
        private BaseSecurityProviderModel CurrentSecurityProvider
        {
            get { return _newSecurityProvider; }
            set
            {
                WillChangeValue("currentSecurityProvider");
                _newSecurityProvider = value;
                CurrentSecurityProviderName = _newSecurityProvider == null ? UIResources.lblNone : _newSecurityProvider.Name;
                CurrentSecurityProviderDescription = _newSecurityProvider == null ? string.Empty : _newSecurityProvider.BaseSecurityProviderDescription;
                DidChangeValue("currentSecurityProvider");
            }
        }

        [Export("currentSecurityProviderDescription")]
        private string CurrentSecurityProviderDescription
        {
            get { return _currentSecurityProviderDescription; }
            set
            {
                WillChangeValue("currentSecurityProviderDescription");
                _currentSecurityProviderDescription = value;
                DidChangeValue("currentSecurityProviderDescription");
            }
        }

        [Export("currentSecurityProviderName")]
        private string CurrentSecurityProviderName
        {
            get { return _currentSecurityProviderName; }
            set
            {
                WillChangeValue("currentSecurityProviderName");
                _currentSecurityProviderName = value;
                DidChangeValue("currentSecurityProviderName");
            }
        }

        [Export("editing")]
        private bool Editing
        {
            get { return _editing; }
            set
            {
                WillChangeValue("editing");
                _editing = value;
                DidChangeValue("editing");
            }
        }

        /// <summary>
        /// Computed on each read from two messages joined by a newline; it has no setter and raises
        /// no change notifications.
        /// </summary>
        [Export("providerMigrationInfo")]
        private string ProviderMigrationInfo
        {
            get { return MsgResources.MakeSureToBackupTheDatabaseBeforeMigrating + "\n" + MsgResources.EncryptionKeysMightNeedToBeRegenerated; }
        }

        [Export("securityProviders")]
        private BaseSecurityProviderModel[] SecurityProviders
        {
            get { return _securityProviders; }
            set
            {
                WillChangeValue("securityProviders");
                _securityProviders = value;
                DidChangeValue("securityProviders");
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Restores the provider saved by EditChange, then leaves editing mode.
        /// </summary>
        [Action("butCancelChangeClick:")]
        private void CancelChange(NSObject sender)
        {
            CurrentSecurityProvider = _currentSecurityProvider;
            ToggleEdit(false);
        }

        /// <summary>
        /// Saves the displayed provider before entering editing mode, so a later CancelChange can
        /// put it back.
        /// </summary>
        [Action("butEditSecuritySettingsClick:")]
        private void EditChange(NSObject sender)
        {
            _currentSecurityProvider = CurrentSecurityProvider;
            ToggleEdit(true);
        }

        [Action("butHelpClick:")]
        private void help(NSObject sender)
        {
            // Opens the online help page through TrackingManager.
            TrackingManager.OpenUrl("http://wiki.daldevel.net/index.php?title=Managing_Daldevel_Remote_Desktop_Security");
        }

        /// <summary>
        /// The migrate button only shows the not-supported message.
        /// </summary>
        [Action("butMigrateClick:")]
        private void BtnMigrateClick(NSObject sender)
        {
            Kernel.UIService.ShowMessage(MsgResources.NotSupportedOnMac);
        }

        #endregion

        #region Base Class Override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (DialogHost != null)
            {
                // The dialog offers a single Close button; the host's Cancel button is hidden.
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = UIResources.butClose;
            }

            hvHeaderView.Image = ImageResources.RibbonSecurityProviderLarge;
            hvHeaderView.Title = UIResources.FrmSecurityProvider_WizardTitle;

            // Deprecated data sources get their own tab; every other type shows the provider tab.
            providerTabView.Select(_dataSource.DataSourceType == DataSourceType.DeprecatedDataSource ? deprecatedTab : providerTab);

        }

        #endregion

        #region Methods

        private void CreateSecurityProviders()
        {
            // When the service has no providers, SecurityProviders and CurrentSecurityProvider
            // stay unset, but editing is still switched off below.
            if (Kernel.SecurityProviderService.Providers != null)
            {
                var collection = new List<BaseSecurityProviderModel>();
                foreach (ISecurityProvider provider in Kernel.SecurityProviderService.Providers)
                {
                    // Providers that are not BaseSecurityProvider instances are skipped, since the
                    // model wraps that type.
                    var baseProvider = provider as BaseSecurityProvider;
                    if (baseProvider == null)
                        continue;

                    // For these three provider types, an entry is kept only when
                    // CreateSecurityProvider for its name returns this same instance. The != is a
                    // reference comparison unless the type overloads it.
                    if (provider is NoSecurityProvider || provider is BasicSecurityProvider || provider is SharedPasswordSecurityProviderLegacy)
                    {
                        if (baseProvider !=  Kernel.SecurityProviderService.CreateSecurityProvider(baseProvider.Name))
                            continue;
                    }

                    collection.Add(new BaseSecurityProviderModel(baseProvider));
                }
                SecurityProviders = collection.ToArray();

                var dataSourceSettings = _dataSource.GetDataSourceSettings();
                // Matches by provider name. If none matches, FirstOrDefault gives null and the
                // name shows the None label.
                CurrentSecurityProvider = SecurityProviders.FirstOrDefault(x => x.SecurityProvider.Name == dataSourceSettings.SecurityProviderName);
            }
            ToggleEdit(false);
        }

        /// <summary>
        /// Single place that switches the exported editing flag.
        /// </summary>
        private void ToggleEdit(bool edit)
        {
            Editing = edit;
        }
        #endregion
    }
}
