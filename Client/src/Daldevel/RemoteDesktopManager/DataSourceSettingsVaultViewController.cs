/*
 * Builds the vault settings panel in code: LoadView creates a UIGrid and fills four boxes in this
 * order: vault, comments, file size, then logs. It then embeds the grid in a 600×550 view. Every
 * control is tied by Cocoa bindings to a key path on this controller, so values move both ways
 * between a control and the property with that key. Where a number field and a stepper share one
 * key path, changing either one updates the other. Rows in the vault box that depend on the
 * current data source are added only when the source's shortcut support or ShowProfileSettings
 * allows them.
 */
using CoreGraphics;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    using System;
    using Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using UIGrid;

    using Foundation;

    public class DataSourceSettingsVaultViewController : BgalvoTecSourceSettingsViewController
    {
        public DataSourceSettingsVaultViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public DataSourceSettingsVaultViewController(NSCoder coder) : base(coder)
        { }  

        /// <summary>
        /// Passes an empty nib name, because LoadView assigns View itself and builds the controls
        /// in code.
        /// </summary>
        public DataSourceSettingsVaultViewController() : base(string.Empty, NSBundle.MainBundle) 
        { 
        }
        
        public override void LoadView()
        {
            var grid = new UIGrid("SettingsGrid");

            // Each Create*Box call adds its own box to the same grid before the grid is attached
            // to a view.
            CreateVaultBox(grid);
            CreateCommentsBox(grid);
            CreateFileSizeBox(grid);
            CreateLogsBox(grid);

            // The grid is embedded only after all of its boxes exist, under a root view with a
            // fixed frame of 600 by 550 points.
            View = new BaseView(new CGRect(0, 0, 600, 550));
            grid.EmbedUnder(View);
        }

        /// <summary>
        /// Returns false when there is no data source, when an SQL data source has IsRDMSMode set,
        /// or for any SSH data source, and true in every other case. For example, an SQL source
        /// with IsRDMSMode false returns true.
        /// </summary>
        bool ShowProfileSettings
        {
            get
            {
                if(Kernel.DataSourceService.DataSource == null)
                { return false; }

                if (Kernel.DataSourceService.DataSource.DataSourceType == DataSourceType.Sql)
                {
                    // The cast assumes that a source of type Sql is a
                    // SQLServerConnectionDataSource; any other class here would throw
                    // InvalidCastException.
                    if (((SQLServerConnectionDataSource)Kernel.DataSourceService.DataSource).IsRDMSMode)
                    {
                       return false;
                    }
                }
                if (Kernel.DataSourceService.DataSource.DataSourceType == DataSourceType.Ssh)
                {

                   return false;
                }
                return true;

              }
            
          }

        private void CreateCommentsBox(Daldevel.UIGrid.UIGrid grid)
        {
            var box = grid.CreateBox(UIResources.gbComments);

            var chkAllowLogCommentsEditing = new UICheckBoxCell(UIResources.lblAllowLogCommentsEditing);
            chkAllowLogCommentsEditing.NativeButton.Bind("value", this, "IsLogCommentsEditingAllowed", null);

            var row1 = box.CreateCheckboxRow(chkAllowLogCommentsEditing);

            // The 0 and 500 arguments match the stepper's bounds below, so the field and the
            // stepper accept the same range.
            var numFieldMinimumLengthString = new UINumFieldCell(50, 0, 500) { RightPadding = 1 };
            // ContinuouslyUpdatesValue writes to LogCommentMinimumLength on every keystroke
            // instead of only when editing ends, and the NullToZeroTransformer sits between the
            // field and the property.
            numFieldMinimumLengthString.NativeTextField.Bind("value", this, "LogCommentMinimumLength", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            var stepperMinimumLengthString = new UIStepperCell(0, 500);
            // The stepper is bound to the same key as the field, so a click on the stepper shows
            // up in the field and typed values move the stepper.
            stepperMinimumLengthString.NativeStepper.Bind("value", this, "LogCommentMinimumLength", null);

            var row2 = box.CreateStandardRow(new UILabelCell(UIResources.lblMinimumLengthChar, 300, true),
                                             numFieldMinimumLengthString,
                                             stepperMinimumLengthString);
        }

        private void CreateFileSizeBox(Daldevel.UIGrid.UIGrid grid)
        {
            var box = grid.CreateBox(UIResources.gbFileSize);

            // Attachment size is limited to 0–100 by both the field and the stepper, with the unit
            // shown by the MB label.
            var numFieldSize = new UINumFieldCell(50, 0, 100) { RightPadding = 1 };
            numFieldSize.NativeTextField.Bind("value", this, "FileSizeAttachmentsMaxSize", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            var stepperSize = new UIStepperCell(0, 100);
            stepperSize.NativeStepper.Bind("value", this, "FileSizeAttachmentsMaxSize", null);

            var row3 = box.CreateStandardRow(new UILabelCell(UIResources.lblMaxFileSizeMB, 300, true),
                                             numFieldSize,
                                             stepperSize);
        }

        private void CreateLogsBox(Daldevel.UIGrid.UIGrid grid)
        {
            var box = grid.CreateBox(UIResources.gbLogs);

            // Automatic flag as closed
            var chkAutomaticFlagAsClosed = new UICheckBoxCell(UIResources.lblAutomaticFlagAsClosedAfter, 300) { TopPadding = 9 };
            chkAutomaticFlagAsClosed.NativeButton.Bind("value", this, "IsAutomaticFlagAsClosedEnabled", null);

            // The lower bound is 1, not 0, for both the field and the stepper, so the delay range
            // is 1 to 365 days.
            var numFieldAutomaticFlagAsClosedDelay = new UINumFieldCell(50, 1, 365) { RightPadding = 1 };
            numFieldAutomaticFlagAsClosedDelay.NativeTextField.Bind("value", this, "AutomaticFlagAsClosedDays", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            // Binding "enabled" to the checkbox's key path disables the field and the stepper
            // while the feature is unchecked, and AutomaticFlagAsClosedDays keeps its value.
            numFieldAutomaticFlagAsClosedDelay.NativeTextField.Bind("enabled", this, "IsAutomaticFlagAsClosedEnabled", null);

            var stepperAutomaticFlagAsClosedDelay = new UIStepperCell(1, 365);
            stepperAutomaticFlagAsClosedDelay.NativeStepper.Bind("value", this, "AutomaticFlagAsClosedDays", null);
            stepperAutomaticFlagAsClosedDelay.NativeStepper.Bind("enabled", this, "IsAutomaticFlagAsClosedEnabled", null);

            var lblDaysLowercase = new UILabelCell(UIResources.lblDaysLowercase, false);
            // Left alignment keeps the unit label next to the stepper it follows in the row.
            lblDaysLowercase.NativeLabel.Alignment = NSTextAlignment.Left;

            // Cells are laid out in the order given: checkbox, number field, stepper, unit label.
            var rowAutomaticFlagAsClosed = box.CreateStandardRow(chkAutomaticFlagAsClosed,
                                                                 numFieldAutomaticFlagAsClosedDelay,
                                                                 stepperAutomaticFlagAsClosedDelay,
                                                                 lblDaysLowercase);
        }

        private void CreateVaultBox(Daldevel.UIGrid.UIGrid grid)
        {
            var box = grid.CreateBox(UIResources.gbVault);

            // Allow User Specific Settings
            var chkAllowUserSpecificSettings = new UICheckBoxCell(UIResources.lblAllowUserSpecificSettings);
            chkAllowUserSpecificSettings.NativeButton.Bind("value", this, "IsUserSpecificSettingsAllowed", null);

            var rowAllowUserSpecificSettings = box.CreateCheckboxRow(chkAllowUserSpecificSettings);

            // Allow Database Clean Up
            var chkAllowDatabaseCleanUp = new UICheckBoxCell(UIResources.lblAllowDatabaseCleanUp);
            chkAllowDatabaseCleanUp.NativeButton.Bind("value", this, "IsDatabaseCleanUpAllowed", null);

            var rowAllowDatabaseCleanUp = box.CreateCheckboxRow(chkAllowDatabaseCleanUp);

            // Allow Connection States
            var chkAllowConnectionStates = new UICheckBoxCell(UIResources.lblAllowConnectionStates);
            chkAllowConnectionStates.NativeButton.Bind("value", this, "IsConnectionStatesAllowed", null);

            var rowAllowConnectionStates = box.CreateCheckboxRow(chkAllowConnectionStates);

            // The shortcuts row is only added when the current data source's Security reports
            // shortcut support, so the rows below move up when it is absent.
            if (Kernel.DataSourceService.DataSource.Security.IsAllowShortcutSupported)
            {
                // Allow Shortcuts
                var chkAllowShortcuts = new UICheckBoxCell(UIResources.lblAllowShortcuts);
                chkAllowShortcuts.NativeButton.Bind("value", this, "IsShortcutsAllowed", null);

                var rowAllowShortcuts = box.CreateCheckboxRow(chkAllowShortcuts);
            }
            
            // Automatic CheckIn
            var chkOPAutomaticCheckinEnable = new UICheckBoxCell(UIResources.lblAutomaticCheckInAfter, 300) { TopPadding = 9 };
            chkOPAutomaticCheckinEnable.NativeButton.Bind("value", this, "IsAutoCheckInEnabled", null);

            // The delay in minutes ranges from 1 to 60000, and the stepper below uses the same
            // bounds.
            var numFieldOPAutomaticCheckinDelay = new UINumFieldCell(50, 1, 60000) { RightPadding = 1 };
            numFieldOPAutomaticCheckinDelay.NativeTextField.Bind("value", this, "AutoCheckInDelayMinutes", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            // As with the logs box, the field and the stepper follow IsAutoCheckInEnabled, so they
            // are greyed out while automatic check-in is off.
            numFieldOPAutomaticCheckinDelay.NativeTextField.Bind("enabled", this, "IsAutoCheckInEnabled", null);

            var stepperOPAutomaticCheckinDelay = new UIStepperCell(1, 60000);
            stepperOPAutomaticCheckinDelay.NativeStepper.Bind("value", this, "AutoCheckInDelayMinutes", null);
            stepperOPAutomaticCheckinDelay.NativeStepper.Bind("enabled", this, "IsAutoCheckInEnabled", null);

            var lblMinutesLowercase = new UILabelCell(UIResources.lblMinutesLowercase, false);
            lblMinutesLowercase.NativeLabel.Alignment = NSTextAlignment.Left;

            var rowOPAutomaticCheckin = box.CreateStandardRow(chkOPAutomaticCheckinEnable,
                                                              numFieldOPAutomaticCheckinDelay,
                                                              stepperOPAutomaticCheckinDelay,
                                                              lblMinutesLowercase); 

            // Virtual folders are offered only when ShowProfileSettings is true, so the row is
            // absent for SSH sources, for SQL sources in IsRDMSMode mode and when there is no data
            // source.
            if (ShowProfileSettings)
            {
                // Allow Virtual Folders
                var chkAllowVirtualFolders = new UICheckBoxCell(UIResources.lblAllowVirtualFolders);
                chkAllowVirtualFolders.NativeButton.Bind("value", this, "IsVirtualFolderAllowed", null);

                var rowAllowVirtualFolders = box.CreateCheckboxRow(chkAllowVirtualFolders); 
            }
            // Allow Local Favorites
            var chkAllowLocalFavorites = new UICheckBoxCell(UIResources.lblAllowLocalFavorites);
            // The negate transformer flips the value in both directions: ticking the box writes
            // false to IsDenyLocalFavorites, and a stored true shows the box unticked.
            chkAllowLocalFavorites.NativeButton.Bind("value", this, "IsDenyLocalFavorites", new NSObjectExtensions.BindingOptions() {  ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName }); // Note: label is Allow but set value is IsDeny

            var rowAllowLocalFavorites = box.CreateCheckboxRow(chkAllowLocalFavorites);

            // Allow Virtual Credentials Assign
            var chkAllowAllowEmbeddedCredentialSourceMode = new UICheckBoxCell(UIResources.lblAllowEmbeddedCredentialSourceMode);
            chkAllowAllowEmbeddedCredentialSourceMode.NativeButton.Bind("value", this, "IsAllowEmbeddedCredentialSourceMode", null);

            var rowAllowAllowEmbeddedCredentialSourceMode = box.CreateCheckboxRow(chkAllowAllowEmbeddedCredentialSourceMode);

            // Allow Sub-Connections
            var popAllowSubConnections = new UIPopUpButtonCell(280);
            // "content" supplies the item objects, "contentValues" gives the title for each item
            // at the same index, and "selectedObject" reads and writes the chosen item. The two
            // arrays must therefore line up one to one.
            popAllowSubConnections.NativeButton.Bind("content", this, "AllowSubConnectionsValues", null);
            popAllowSubConnections.NativeButton.Bind("contentValues", this, "AllowSubConnectionsDisplayValues", null);
            popAllowSubConnections.NativeButton.Bind("selectedObject", this, "AllowSubConnections", null);

            var rowAllowSubConnections = box.CreateStandardRow(new UILabelCell(UIResources.lblAllowSubConnections, 300, true),
                                                               popAllowSubConnections);

            // Folders/SubEntry Mode
            var popAddEntryFolderMode = new UIPopUpButtonCell(280);
            // Same three-binding pattern as the sub-connections pop-up, here for the entry folder
            // mode keys.
            popAddEntryFolderMode.NativeButton.Bind("content", this, "AddEntryFolderModeValues", null);
            popAddEntryFolderMode.NativeButton.Bind("contentValues", this, "AddEntryFolderModeDisplayValues", null);
            popAddEntryFolderMode.NativeButton.Bind("selectedObject", this, "AddEntryFolderMode", null);

            var rowAllowVaultAddEntry = box.CreateStandardRow(new UILabelCell(UIResources.lblAddEntryMode, 300, true),
                                                              popAddEntryFolderMode);

            // RootDefault
            var popDefaultRootConnectionType = new UIPopUpButtonCell(280);
            // Same pattern again, for the default root connection type keys.
            popDefaultRootConnectionType.NativeButton.Bind("content", this, "DefaultRootConnectionTypeValues", null);
            popDefaultRootConnectionType.NativeButton.Bind("contentValues", this, "DefaultRootConnectionTypeDisplayValues", null);
            popDefaultRootConnectionType.NativeButton.Bind("selectedObject", this, "DefaultRootConnectionType", null);

            var rowAllowVaultRootDefault = box.CreateStandardRow(new UILabelCell(UIResources.lblDefaultVaultRootLabel, 300, true),
                                                                 popDefaultRootConnectionType);
        }
    }
}
