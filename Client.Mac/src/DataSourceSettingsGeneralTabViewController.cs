/*
 * Backs the general tab of the data source settings and exposes KVO-compliant flags and localized
 * day names for nib bindings. On awake it works out whether offline mode is available and the
 * time-based usage flags from the settings model. It then observes the offline mode and the day
 * and hour selections so each change recomputes those flags. On OK it runs the base validation
 * first, then zeroes the auto-lock timeout when auto-lock is off and saves the offline credential
 * prompt as Always or Never.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsGeneralTabViewController")]
    public class DataSourceSettingsGeneralTabViewController : BgalvoTecSourceSettingsViewController
    {
        public DataSourceSettingsGeneralTabViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public DataSourceSettingsGeneralTabViewController(NSCoder coder) : base(coder)
        {

        }

        public DataSourceSettingsGeneralTabViewController()
            : base("DataSourceSettingsGeneralTabViewController", NSBundle.MainBundle)
        {
            
        }

        /************************/
        /*      Properties      */
        /************************/

        private bool _offlineModeAvailable;

        [Export("offlineModeAvailable")]
        public bool OfflineModeAvailable
        {
            get { return _offlineModeAvailable; }
            set
            {
                // Wrapping the assignment in Will/DidChangeValue with the exported key tells bound
                // controls to refresh. The other settable flags here follow the same pattern, and
                // the key string must match the Export name or the notification goes unseen.
                WillChangeValue("offlineModeAvailable");
                _offlineModeAvailable = value;
                DidChangeValue("offlineModeAvailable");
            }
        }

        public new DataSourceSettingsGeneralTabView View => (DataSourceSettingsGeneralTabView)base.View;

        private bool _isCustomTimeOfWeek;

        [Export("isCustomTimeOfWeek")]
        public bool IsCustomTimeOfWeek
        {
            get { return _isCustomTimeOfWeek; }
            set
            {
                WillChangeValue("isCustomTimeOfWeek");
                _isCustomTimeOfWeek = value;
                DidChangeValue("isCustomTimeOfWeek");
            }
        }

        private bool _isCustomTimeOfDay;

        [Export("isCustomTimeOfDay")]
        public bool IsCustomTimeOfDay
        {
            get { return _isCustomTimeOfDay; }
            set
            {
                WillChangeValue("isCustomTimeOfDay");
                _isCustomTimeOfDay = value;
                DidChangeValue("isCustomTimeOfDay");
            }
        }

        /// <summary>
        /// This is computed on every read and sends no change notification, so bound controls
        /// reflect it only when they re-read it.
        /// </summary>
        [Export("supportTimeBasedUsage")]
        public bool SupportTimeBasedUsage => Kernel.DataSourceService.DataSource.SupportTimeBasedAccess;

        [Export("monday")]
        public string Monday => BusinessResources.Days_Monday;

        [Export("tuesday")]
        public string Tuesday => BusinessResources.Days_Tuesday;

        [Export("wednesday")]
        public string Wednesday => BusinessResources.Days_Wednesday;

        [Export("thursday")]
        public string Thursday => BusinessResources.Days_Thursday;

        [Export("friday")]
        public string Friday => BusinessResources.Days_Friday;

        [Export("saturday")]
        public string Saturday => BusinessResources.Days_Saturday;

        [Export("sunday")]
        public string Sunday => BusinessResources.Days_Sunday;

        /// <summary>
        /// When DataSource is null the lifted comparison yields false. The property is private, yet
        /// its Export still exposes it to bindings.
        /// </summary>
        [Export("isBRAROVAN")]
        private bool IsBrarovan => Kernel.DataSourceService.DataSource?.DataSourceType == DataSourceType.BRAROVAN;

        private bool _promptForCredentialsBeforeGoingOffline;

        [Export("promptForCredentialsBeforeGoingOffline")]
        private bool PromptForCredentialsBeforeGoingOffline
        {
            get { return _promptForCredentialsBeforeGoingOffline; }
            set
            {
                WillChangeValue("promptForCredentialsBeforeGoingOffline");
                _promptForCredentialsBeforeGoingOffline = value;
                DidChangeValue("promptForCredentialsBeforeGoingOffline");
            }
        }

        /********************************/
        /*      View LifeCycle          */
        /********************************/

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // A null offline mode counts as unavailable, which matches the rule in
            // ObserveOfflineMode.
            OfflineModeAvailable = DataSourceSettingsModel.OfflineModeValue != null && DataSourceSettingsModel.OfflineModeValue.Value != (int)OfflineMode.Disabled;

            // The options request only new values and no initial callback, so the initial state is
            // set by the assignment above and by the HandleTimeBasedUsageValues call below.
            ObservingHandler.StartObserving(DataSourceSettingsModel, "OfflineModeValue", NSKeyValueObservingOptions.New, ObserveOfflineMode);
            ObservingHandler.StartObserving(DataSourceSettingsModel, "SelectedTimeBasedUsageDays", NSKeyValueObservingOptions.New, ObserveTimeBasedUsage);
            ObservingHandler.StartObserving(DataSourceSettingsModel, "SelectedTimeBasedUsageHours", NSKeyValueObservingOptions.New, ObserveTimeBasedUsage);
            
            HandleTimeBasedUsageValues();
      
        }

        public void ObserveOfflineMode(string keyPath, NSObject observable, NSDictionary change)
        {
            // The "as" cast yields null for anything that is not an EnumValueModel, and a null
            // value marks offline mode as unavailable.
            var offlineModeValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
            OfflineModeAvailable = offlineModeValue != null && offlineModeValue.Value != (int)OfflineMode.Disabled;
        }

        public void ObserveTimeBasedUsage(string keyPath, NSObject observable, NSDictionary change)
        {
            HandleTimeBasedUsageValues();
        }

        public override bool OnBeforeOKClick()
        {
            // A failed base validation returns early, before any model value is changed.
            if (!base.OnBeforeOKClick())
                return false;

            // With auto-lock off, any timeout left over from editing is stored as 0.
            if (!DataSourceSettingsModel.AutoLockOnIdle)
            {
                DataSourceSettingsModel.AutoLockTimeOut = 0;
            }

            // The flag is true only when the stored setting was Always, so a stored value other
            // than Always or Never is saved as Never here.
            DataSourceSettingsModel.DataSourceSettings.PromptForOfflinePassword = PromptForCredentialsBeforeGoingOffline ? PromptForOfflinePassword.Always : PromptForOfflinePassword.Never;
            return true;
        }

        /************************/
        /*      Methods         */
        /************************/

        private void HandleTimeBasedUsageValues()
        {
            // Both flags are recomputed on every change of either selection and set through their
            // notifying setters, so dependent controls update together.
            IsCustomTimeOfWeek = DataSourceSettingsModel.SelectedTimeBasedUsageDays.Value == 6;
            IsCustomTimeOfDay = DataSourceSettingsModel.SelectedTimeBasedUsageHours.Value == 4;

            // This is recomputed with the time-based flags, so the checkbox state is taken again
            // from the stored setting on each selection change.
            PromptForCredentialsBeforeGoingOffline = DataSourceSettingsModel.DataSourceSettings.PromptForOfflinePassword == PromptForOfflinePassword.Always;
        }
    }
}
