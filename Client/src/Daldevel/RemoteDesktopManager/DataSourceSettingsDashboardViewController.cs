/*
 * Settings page for choosing the default dashboard layout mode and, in session-tabs mode, for
 * ticking a box that locks users to that dashboard. The stored OnlyDashboard mode is never shown
 * as it is: LoadView turns it into SessionTabs with the box ticked, and OnBeforeOKClick folds the
 * mode and the box back into one value. Two KVO-compliant properties drive the checkbox's value
 * and visibility through bindings. An observer on the model's selected mode calls
 * DashboardConfigurationChanged to keep them in step.
 */
using AppKit;

using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceSettingsDashboardViewController : BgalvoTecSourceSettingsViewController
    {
        public DataSourceSettingsDashboardViewController(Managers.ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// Backing field for the checkbox value; LoadView writes it directly, before any binding
        /// exists, so no change notification is needed there.
        /// </summary>
        private bool disallowSelectingDifferentDashboard;
        [Export("disallowSelectingDifferentDashboard")]
        private bool DisallowSelectingDifferentDashboard
        {
            get => disallowSelectingDifferentDashboard;
            set
            {
                // The Will/DidChange pair lets the bound checkbox update when code, not the user,
                // changes the value.
                WillChangeValue("disallowSelectingDifferentDashboard");
                disallowSelectingDifferentDashboard = value;
                DidChangeValue("disallowSelectingDifferentDashboard");
            }
        }

        /// <summary>
        /// True means the checkbox is shown; the hidden binding negates it.
        /// </summary>
        private bool disallowVisible;
        [Export("disallowVisible")]
        private bool DisallowVisible
        {
            get => disallowVisible;
            set
            {
                WillChangeValue("disallowVisible");
                disallowVisible = value;
                DidChangeValue("disallowVisible");
            }
        }

        public void DashboardConfigurationChanged()
        {
            // The checkbox is visible only in SessionTabs mode.
            DisallowVisible = DataSourceSettingsModel.DataSourceSettings.DashboardConfigurationMode == Business.Enums.DashboardConfigurationMode.SessionTabs;
            // Choosing OrganizeConnections clears the tick; OnBeforeOKClick ignores it in that
            // mode anyway.
            if (DataSourceSettingsModel.DataSourceSettings.DashboardConfigurationMode == Business.Enums.DashboardConfigurationMode.OrganizeConnections)
            {
                DisallowSelectingDifferentDashboard = false;
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            var grid = new Daldevel.UIGrid.UIGrid(Class.Name);

            var box = grid.CreateBox();

            var dashboardConfigurationMode = DataSourceSettingsModel.DataSourceSettings.DashboardConfigurationMode;
            // A stored OnlyDashboard is presented as SessionTabs plus a ticked checkbox, since the
            // popup offers no separate entry for it.
            if (dashboardConfigurationMode == DashboardConfigurationMode.OnlyDashboard)
            {
                DataSourceSettingsModel.DataSourceSettings.DashboardConfigurationMode = Business.Enums.DashboardConfigurationMode.SessionTabs;
                disallowSelectingDifferentDashboard = true;
            }
            
            var dashboardConfigurationModeCell = new UIPopUpButtonCell(200);
            dashboardConfigurationModeCell.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableDashboardConfigurationModes", null);
            dashboardConfigurationModeCell.NativeButton.Bind("contentValues", this, "self.dataSourceSettingsModel.availableDashboardConfigurationModes.text", null);
            dashboardConfigurationModeCell.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.selectedDashboardConfigurationMode", null);
            
            box.CreateStandardRow(new UILabelCell(UIResources.lblDefaultDashboardLayout, 200, true), dashboardConfigurationModeCell);

            var disallowSelectingDifferentDashboardCell = new UICheckBoxCell(UIResources.lblDisallowSelectingDifferentDashboard);
            disallowSelectingDifferentDashboardCell.NativeButton.Bind("value", this, "self.disallowSelectingDifferentDashboard", null);
            // NSNegateBoolean makes hidden equal to !disallowVisible, so the box hides outside
            // SessionTabs.
            disallowSelectingDifferentDashboardCell.NativeButton.Bind("hidden", this, "self.disallowVisible", new BindingOptions { ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName });
            box.CreateStandardRow(new UISpaceCell(200), disallowSelectingDifferentDashboardCell);

            grid.EmbedUnder(View);

            var frameSize = grid.GetMinimumSize();
            View.SetFrameSize(frameSize);

            // Registered after the bindings; the Initial option runs DashboardConfigurationChanged
            // at once, which sets the checkbox visibility for the loaded mode.
            ObservingHandler.StartObserving(this, "self.dataSourceSettingsModel.selectedDashboardConfigurationMode", NSKeyValueObservingOptions.Initial, DashboardConfigurationChanged);
        }

        /// <summary>
        /// Mapping examples: OrganizeConnections stays as it is whatever the tick; any other mode
        /// becomes OnlyDashboard if ticked, else SessionTabs.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            DataSourceSettingsModel.DataSourceSettings.DashboardConfigurationMode = DataSourceSettingsModel.DataSourceSettings.DashboardConfigurationMode == DashboardConfigurationMode.OrganizeConnections
                ? DashboardConfigurationMode.OrganizeConnections
                : disallowSelectingDifferentDashboard
                    ? DashboardConfigurationMode.OnlyDashboard
                    : DashboardConfigurationMode.SessionTabs;

            return true;
        }
    }
}
