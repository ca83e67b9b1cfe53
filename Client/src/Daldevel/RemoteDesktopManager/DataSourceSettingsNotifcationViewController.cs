/*
 * Builds the notification tab of the data source settings dialog as an optional preset popup plus
 * a row holding a day-count field and a stepper, all bound to keys on
 * self.dataSourceSettingsModel. LoadView embeds the grid and sizes the view to the grid's minimum
 * size. An observer on the selected preset calls SetControlState, which shows or hides the
 * day-count row.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using ObjCRuntime;
using Daldevel.UIGrid;


namespace Daldevel.RemoteDesktopManager
{
    using Client;
    using Client.Scaffolds;
    using Foundation;

    /// <summary>
    /// Settings page for expiry notification delays. The preset popup is only shown when the data
    /// source is a BRAROVAN one, and the custom day count is only shown when it is needed.
    /// </summary>
    public class DataSourceSettingsNotifcationViewController : BgalvoTecSourceSettingsViewController
    {
        private const int LABEL_WIDTH = 200;
        private const int POPUP_WIDTH = 220;

        /// <summary>
        /// Kept so that SetControlState can toggle the row's visibility; BuildUIGrid assigns it
        /// before registering the observer that reads it.
        /// </summary>
        UIRow ExpirationSettingsRow;

        public DataSourceSettingsNotifcationViewController(NativeHandle handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public DataSourceSettingsNotifcationViewController(NSCoder coder) : base(coder)
        { }

        public DataSourceSettingsNotifcationViewController(ConnectionEngine engine) : base(engine)
        { }

        public override void LoadView()
        {
            base.LoadView();

            var view = BuildUIGrid();

            view.EmbedUnder(this.View, null, null);
            // Sizing to the grid's minimum fits the page to the rows actually created; when the
            // data source is not a BRAROVAN one, no popup row exists and only the day-count row
            // has to fit.
            this.View.SetFrameSize(view.GetMinimumSize(false, false));
        }

        private UIGrid.UIGrid BuildUIGrid()
        {
            var grid = new UIGrid.UIGrid(this.Class.Name);
            var box = grid.CreateBox(false);

            if (Engine.DataSource.IsBrarovan)
            {
                var appPasswordExpirationNotificationDelayCell = new UIPopUpButtonCell(POPUP_WIDTH);
                appPasswordExpirationNotificationDelayCell.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableExpirationNotificationDelays", null);
                appPasswordExpirationNotificationDelayCell.NativeButton.Bind("contentValues", this, "self.dataSourceSettingsModel.availableExpirationNotificationDelays.text", null);
                appPasswordExpirationNotificationDelayCell.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.selectedExpirationNotificationDelay", null);

                box.CreateStandardRow([
                    new UILabelCell(UIResources.lblNotifyForExpiringEntries, LABEL_WIDTH, true),
                    appPasswordExpirationNotificationDelayCell]);
            }

            var expirationNotificationDelayCells = new UINumFieldCell(50, 0, 365);

            // ContinuouslyUpdatesValue pushes each edit to the model instead of waiting for
            // editing to end, so the stepper bound to the same key follows while the user types.
            expirationNotificationDelayCells.NativeTextField.Bind("value", this, $"self.dataSourceSettingsModel.expirationNotificationDelayValue", new BindingOptions
            {
                ContinuouslyUpdatesValue = true,
                ValueTransformer = new NullToZeroTransformer()
            });

            var expirationNotificationStepperCells = new UIStepperCell(0, 365);

            // Shares its key with the text field above, so both controls show the same number;
            // both are given bounds of 0 and 365.
            expirationNotificationStepperCells.NativeStepper.Bind("value", this, $"self.dataSourceSettingsModel.expirationNotificationDelayValue", null);

            ExpirationSettingsRow = box.CreateStandardRow([
                new UILabelCell(UIResources.lblExpiringNotification,LABEL_WIDTH, true),
                expirationNotificationDelayCells,
                expirationNotificationStepperCells
            ]);

            // Registered after ExpirationSettingsRow is assigned, because the Initial option calls
            // SetControlState at once and that method dereferences the row.
            ObservingHandler.StartObserving(this, $"self.dataSourceSettingsModel.selectedExpirationNotificationDelay", NSKeyValueObservingOptions.Initial, SetControlState);

            return grid;
        }

        private void SetControlState()
        {
            // For non-BRAROVAN data sources there is no preset popup, so the custom delay row is
            // always visible. For BRAROVAN it is visible only when the custom time preset is selected.
            ExpirationSettingsRow.Visible = !Engine.DataSource.IsBrarovan || DataSourceSettingsModel.DataSourceSettings.ExpirationNotificationDelay == ExpirationNotificationDelay.CustomTime;
        }
    }
}
