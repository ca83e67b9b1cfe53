/*
 * Builds the shared-vault settings page in code. LoadView fills a UIGrid with four boxes, in this
 * order: vault, comments, file size and logs. It then embeds the grid under a BaseView of fixed
 * starting size. Each numeric setting pairs a text field and a stepper bound to the same model
 * key, so editing either one moves both. Several of those pairs are enabled through a binding to a
 * checkbox key. Two vault rows appear only for some data sources: shortcuts depend on the security
 * object's IsAllowShortcutSupported, and virtual folders depend on IsRdsImportFolderVisible.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Settings page for the shared vault; every control is bound to a key of the settings model,
    /// so renaming a model property silently breaks its binding rather than the build.
    /// </summary>
    public class DataSourceSettingsVaultViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        /// <summary>
        /// Used by the Xamarin runtime to wrap an existing native controller.
        /// </summary>
        public DataSourceSettingsVaultViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is unarchived from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public DataSourceSettingsVaultViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// An empty nib name is passed because LoadView builds the whole view in code.
        /// </summary>
        public DataSourceSettingsVaultViewController() : base(string.Empty, NSBundle.MainBundle)
        {
        }
        #endregion

        /// <summary>
        /// It is false when there is no current data source, when that source is a SQL Server
        /// connection in IsRDMSMode, or when it is DaldevelServerOnline. It is true otherwise. For
        /// example, a SQL Server source with IsRDMSMode false gives true. Only CreateVaultGroupBox
        /// reads it, to decide whether the virtual-folders row exists.
        /// </summary>
        private bool IsRdsImportFolderVisible
        {
            get
            {
                if (Kernel.DataSourceService.DataSource == null)
                    return false;

                // The cast is reached only when the type check is true, because && stops at the
                // first false operand.
                if (Kernel.DataSourceService.DataSource.DataSourceType == DataSourceType.SQLServerConnection && ((SQLServerConnectionDataSource)Kernel.DataSourceService.DataSource).IsRDMSMode)
                    return false;

                if (Kernel.DataSourceService.DataSource.DataSourceType == DataSourceType.DaldevelServerOnline)
                    return false;

                return true;
            }
        }

        public override void LoadView()
        {
            var container = new UIGrid.UIGrid(string.Empty);

            // The builders run in this order, so the boxes are created vault first and logs last.
            CreateVaultGroupBox(container);
            CreateCommentsSection(container);
            CreateBackupSection(container);
            CreateLogsSection(container);

            // The root view starts at 600 by 550 points, and the grid is then placed inside it.
            View = new BaseView(new CGRect(0, 0, 600, 550));
            var view = container.EmbedUnder(View);
        }

        private void CreateCommentsSection(UIGrid.UIGrid uiGrid)
        {
            var commentsBox = uiGrid.CreateBox(UIResources.gbComments);
            var allowEditingCommentCell = new UICheckBoxCell(UIResources.lblAllowLogCommentsEditing);
            // The checkbox writes allowLogCommentsEditing directly; checked stores true.
            allowEditingCommentCell.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "allowLogCommentsEditing", null);
            commentsBox.CreateCheckboxRow(allowEditingCommentCell);

            var minimumSzieCell = new UINumFieldCell(50, 0, 500) { RightPadding = 1 };
            // ContinuouslyUpdatesValue pushes each keystroke into commentMinimumLength instead of
            // waiting for editing to end. The value also passes through NullToZeroTransformer on
            // this field's binding only.
            minimumSzieCell.NativeTextField.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "commentMinimumLength", new AppKit.NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            var minimumSzieStepperCell = new UIStepperCell(0, 500);
            // The stepper shares the key but has no transformer. Pressing it changes
            // commentMinimumLength, and the field above then shows the new number through its own
            // binding.
            minimumSzieStepperCell.NativeStepper.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "commentMinimumLength", null);
            var minimumSizeRow = commentsBox.CreateStandardRow(new UILabelCell(UIResources.lblMinimumLengthChar, 300f, true), minimumSzieCell, minimumSzieStepperCell);
        }

        private void CreateBackupSection(UIGrid.UIGrid uiGrid)
        {
            var fileSizeBox = uiGrid.CreateBox(UIResources.gbFileSize);

            var maxBackupSizeCell = new UINumFieldCell(50, 0, 100) { RightPadding = 1 };
            // This uses the same field-plus-stepper pattern as the comment length, on
            // maxFileSizeMByte. The last two field arguments, 0 and 100, match the stepper's
            // bounds.
            maxBackupSizeCell.NativeTextField.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "maxFileSizeMByte", new AppKit.NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            var maxFileBackupSizeStepperCell = new UIStepperCell(0, 100);
            maxFileBackupSizeStepperCell.NativeStepper.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "maxFileSizeMByte", null);
            var minimumSizeRow = fileSizeBox.CreateStandardRow(new UILabelCell(UIResources.lblMaxFileSizeMB, 300f, true), maxBackupSizeCell, maxFileBackupSizeStepperCell);
        }

        private void CreateLogsSection(UIGrid.UIGrid uiGrid)
        {
            var logBox = uiGrid.CreateBox(UIResources.gbLogs);

            var flagInactiveAncConnectionAfterCell = new UICheckBoxCell(UIResources.lblAutomaticFlagAsClosedAfter, 300) { TopPadding = 9 };
            // This checkbox both stores flagAsClosedAutomatically and drives the enabled state of
            // the day field and stepper below.
            flagInactiveAncConnectionAfterCell.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "flagAsClosedAutomatically", null);

            var automaticallyInactivatedConnectionAfterNumFieldCell = new UINumFieldCell(50, 1, 365) { RightPadding = 1 };
            // The value 1 and 365 in the field match the stepper's bounds, so the day count starts
            // at 1 rather than 0 as the comment and size fields do.
            automaticallyInactivatedConnectionAfterNumFieldCell.NativeTextField.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "flagAsClosedAutomaticallyDays", new AppKit.NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            // The field is editable only while flagAsClosedAutomatically is true. Unchecking the
            // box disables it but leaves flagAsClosedAutomaticallyDays as it was in the model.
            automaticallyInactivatedConnectionAfterNumFieldCell.NativeTextField.Bind(NSControl.EnabledBinding, DataSourceSettingsModel, "flagAsClosedAutomatically", null);

            var automaticallyInactivatedConnectionAfterStepperCell = new UIStepperCell(1, 365);
            automaticallyInactivatedConnectionAfterStepperCell.NativeStepper.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "flagAsClosedAutomaticallyDays", null);
            // The stepper gets the same enable binding as the field, so the pair always turns on
            // and off together.
            automaticallyInactivatedConnectionAfterStepperCell.NativeStepper.Bind(NSControl.EnabledBinding, DataSourceSettingsModel, "flagAsClosedAutomatically", null);

            var dayLabelCell = new UILabelCell(UIResources.lblDaysLowercase);
            dayLabelCell.NativeLabel.Alignment = NSTextAlignment.Left;

            // The cells are laid out as checkbox, number, stepper, then the "days" label, so the
            // row reads as one sentence.
            var inactivatedConnectionAfterRow = logBox.CreateStandardRow(flagInactiveAncConnectionAfterCell, automaticallyInactivatedConnectionAfterNumFieldCell, automaticallyInactivatedConnectionAfterStepperCell, dayLabelCell);
        }

        private void CreateVaultGroupBox(UIGrid.UIGrid uiGrid)
        {
            var vaultBox = uiGrid.CreateBox(UIResources.gbVault);

            var isAllowUserSpecificSettingsCell = new UICheckBoxCell(UIResources.lblAllowUserSpecificSettings);
            // These three rows are always present. Their checkboxes store true straight into
            // allowUserSpecificSettings, allowDatabaseCleanUp and allowConnectionStates.
            isAllowUserSpecificSettingsCell.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "allowUserSpecificSettings", null);
            var isAllowUserSpecificSettingsRow = vaultBox.CreateCheckboxRow(isAllowUserSpecificSettingsCell);

            var isAllowDatabaseMaintenance = new UICheckBoxCell(UIResources.lblAllowDatabaseCleanUp);
            isAllowDatabaseMaintenance.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "allowDatabaseCleanUp", null);
            var isAllowDatabaseMaintenanceRow = vaultBox.CreateCheckboxRow(isAllowDatabaseMaintenance);

            var isAllowConnectionStateChange = new UICheckBoxCell(UIResources.lblAllowConnectionStates);
            isAllowConnectionStateChange.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "allowConnectionStates", null);
            var isAllowConnectionStateChangeRow = vaultBox.CreateCheckboxRow(isAllowConnectionStateChange);

            // The shortcuts row is added only when the current data source's security reports
            // support for it. Otherwise the allowShortcuts key has no control on this page.
            if (Kernel.DataSourceService.DataSource.Security.IsAllowShortcutSupported)
            {
                var allowShortcuts = new UICheckBoxCell(UIResources.lblAllowShortcuts);
                allowShortcuts.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "allowShortcuts", null);
                vaultBox.CreateCheckboxRow(allowShortcuts);
            }

            var automaticallyCheckOutCell = new UICheckBoxCell(UIResources.lblAutomaticCheckInAfter, 300) { TopPadding = 9 };
            // isAutoCheckIn is stored here and gates the minute field and stepper, in the same way
            // the logs row gates its day count.
            automaticallyCheckOutCell.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "isAutoCheckIn", null);

            // Both the field and the stepper span 1 to 60000 minutes, and both write
            // autoCheckInAfter.
            var automaticCheckInAfterCell = new UINumFieldCell(50, 1, 60000) { RightPadding = 1 };
            automaticCheckInAfterCell.NativeTextField.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "autoCheckInAfter", new AppKit.NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            automaticCheckInAfterCell.NativeTextField.Bind(NSControl.EnabledBinding, DataSourceSettingsModel, "isAutoCheckIn", null);

            var automaticCheckInAfterStepperCell = new UIStepperCell(1, 60000);
            automaticCheckInAfterStepperCell.NativeStepper.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "autoCheckInAfter", null);
            automaticCheckInAfterStepperCell.NativeStepper.Bind(NSControl.EnabledBinding, DataSourceSettingsModel, "isAutoCheckIn", null);

            var minuteLabelCell = new UILabelCell(UIResources.lblMinutesLowercase);
            minuteLabelCell.NativeLabel.Alignment = NSTextAlignment.Left;

            var automaticallyCheckOutRow = vaultBox.CreateStandardRow(automaticallyCheckOutCell, automaticCheckInAfterCell, automaticCheckInAfterStepperCell, minuteLabelCell);

            // The row order differs by data source. When the property is false, the
            // local-favorites row directly follows the check-in row.
            if(IsRdsImportFolderVisible)
            {
                var isAllowVirtualFoldersCell = new UICheckBoxCell(UIResources.lblAllowVirtualFolders);
                isAllowVirtualFoldersCell.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "allowVirtualGroups", null);
                vaultBox.CreateCheckboxRow(isAllowVirtualFoldersCell);
            }

            var allowLocalFavoritesCell = new UICheckBoxCell(UIResources.lblAllowLocalFavorites);
            // The binding is negated: checking "allow local favorites" stores false in
            // disableLocalFavorites.
            allowLocalFavoritesCell.NativeButton.Bind(NSControl.ValueBinding, DataSourceSettingsModel, "disableLocalFavorites", new NSObjectExtensions.BindingOptions{ ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            var allowLocalFavoritesRow = vaultBox.CreateCheckboxRow(allowLocalFavoritesCell);

            var allowSubConnectionCell = new UIPopUpButtonCell(280);
            // Each popup takes three bindings to the model: the selected value key, the option
            // array key, and that array's text key path. The next two popups repeat the same
            // pattern with their own keys.
            allowSubConnectionCell.NativeButton.Bind(NSControl.ValueNotification, DataSourceSettingsModel, "selectedSubConnectionOption", null);
            allowSubConnectionCell.NativeButton.Bind(NSControl.ContentValuesBinding, DataSourceSettingsModel, "availableSubConnectionOptions", null);
            allowSubConnectionCell.NativeButton.Bind(NSControl.ContentObjectsBinding, DataSourceSettingsModel, "availableSubConnectionOptions.text", null);
            var allowSubConnectionRow = vaultBox.CreateStandardRow(new UILabelCell(UIResources.lblAllowSubConnections, 300f, true), allowSubConnectionCell);

            var selectAddEntryModeCell = new UIPopUpButtonCell(280);
            // The add-entry-mode choice reads its options from availableDataEntryMode and stores
            // the pick in selectedDataEntryMode.
            selectAddEntryModeCell.NativeButton.Bind(NSControl.ValueNotification, DataSourceSettingsModel, "selectedDataEntryMode", null);
            selectAddEntryModeCell.NativeButton.Bind(NSControl.ContentValuesBinding, DataSourceSettingsModel, "availableDataEntryMode", null);
            selectAddEntryModeCell.NativeButton.Bind(NSControl.ContentObjectsBinding, DataSourceSettingsModel, "availableDataEntryMode.text", null);
            var selectAddEntryModeRow = vaultBox.CreateStandardRow(new UILabelCell(UIResources.lblAddEntryMode, 300f, true), selectAddEntryModeCell);

            var defaultVaultRootLocationCell = new UIPopUpButtonCell(280);
            // The default vault root choice is stored as defaultVaultRootLabel, taken from
            // availableDefaultVaultRootLabels.
            defaultVaultRootLocationCell.NativeButton.Bind(NSControl.ValueNotification, DataSourceSettingsModel, "defaultVaultRootLabel", null);
            defaultVaultRootLocationCell.NativeButton.Bind(NSControl.ContentValuesBinding, DataSourceSettingsModel, "availableDefaultVaultRootLabels", null);
            defaultVaultRootLocationCell.NativeButton.Bind(NSControl.ContentObjectsBinding, DataSourceSettingsModel, "availableDefaultVaultRootLabels.text", null);
            var defaultVaultRootLocationModesRow = vaultBox.CreateStandardRow(new UILabelCell(UIResources.lblDefaultVaultRootLabel, 300f, true), defaultVaultRootLocationCell);
        }
    }
}
