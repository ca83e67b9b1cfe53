/*
 * Builds the type settings tab as two titled boxes of controls bound to DataSourceSettingsModel.
 * The first box holds three checkboxes and a row that pairs an automatic-disconnect checkbox with
 * a minutes field and stepper. The second box holds a single checkbox for synchronization by
 * non-administrators. Every control writes straight to its model key through Cocoa bindings, so
 * the controller has no event handlers. LoadView reads TypeSettingsTableView once and pins the
 * result to every edge of a new BaseView.
 */
using System;

using Foundation;
using Client;
using AppKit;
using Daldevel.UIGrid;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class DatasourceSettingsTypeSettingsTabViewController : BgalvoTecSourceSettingsViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public DatasourceSettingsTypeSettingsTabViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public DatasourceSettingsTypeSettingsTabViewController(NSCoder coder) : base(coder)
		{
		}

		public DatasourceSettingsTypeSettingsTabViewController() : base("DatasourceSettingsTypeSettingsTabViewController", NSBundle.MainBundle)
		{
			
		}

		
        #endregion



        public override void LoadView()
        {
            // The getter builds a new grid on each read, so the single view stored here is the one
            // that is both constrained and added.
            var nativeTable = this.TypeSettingsTableView;
            this.View = new BaseView();
            // Multiplier 1 and constant 0 on each edge make the grid exactly fill the root view.
            this.View.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(nativeTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(nativeTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(nativeTable, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(nativeTable, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Trailing, 1, 0),
            });

            this.View.AddSubview(nativeTable);
        }

        private NSView TypeSettingsTableView
        {
            get
            {
                UIGrid.UIGrid grid = new UIGrid.UIGrid("DataSourceSettingsTableViewController.cs");

                var box1 = grid.CreateBox(UIResources.gbTypeSettings);
                var box2 = grid.CreateBox(UIResources.gbSynchronizers);

                // Each row belongs to the box that created it. The first box gets three checkbox
                // rows and one row 32 points high; the second box gets one checkbox row.
                var enableSaveCredentialRow = box1.CreateCheckboxRow();
                var enableLoadCredentialRow = box1.CreateCheckboxRow();
                var enableLoadSessionRow = box1.CreateCheckboxRow();
                var autoCloseRow = box1.CreateRow(32);

                var enableAdminSynchronizersRow = box2.CreateCheckboxRow();
                
                // Each checkbox sets only the model key named in its binding, whatever its
                // variable name; this one sets EnableConnectionAfterExpiration.
                var enableSaveCredentialCheckbox = new UICheckBoxCell(UIResources.chkEnableConnectionAfterExpiration);
                enableSaveCredentialCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, "EnableConnectionAfterExpiration", null);
                enableSaveCredentialRow.AddCell(enableSaveCredentialCheckbox);

                var enableLoadCredentialCheckbox = new UICheckBoxCell(UIResources.lblLoadCredentialsInSessions);
                // Sets LoadCredentialOnStartup.
                enableLoadCredentialCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, "LoadCredentialOnStartup", null);
                enableLoadCredentialRow.AddCell(enableLoadCredentialCheckbox);

                var enableLoadSessionCheckbox = new UICheckBoxCell(UIResources.lblLoadSessionToolInSessions);
                // Sets LoadSessionPlayOnStartup.
                enableLoadSessionCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, "LoadSessionPlayOnStartup", null);
                enableLoadSessionRow.AddCell(enableLoadSessionCheckbox);

                // Given a width of 300 and a top padding of 9 inside the 32-point row, unlike the
                // checkboxes in the plain checkbox rows above.
                var autoCloseCheckbox = new UICheckBoxCell(UIResources.lblAutomaticallyClose, 300) { TopPadding = 9 };
                autoCloseCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, "AutomaticallyDisconnect", null);
                autoCloseRow.AddCell(autoCloseCheckbox);

                // The field and the stepper both bind AutomaticallyDisconnectNumberOfMinutes with
                // the same bounds of 0 and 60000. The field writes on every keystroke through
                // NullToZeroTransformer, and the stepper binds with no options.
                var disconnectMinuteEdit = new UINumFieldCell(150f, 0, 60000) { RightPadding = 1 };
                disconnectMinuteEdit.NativeTextField.Bind("value", DataSourceSettingsModel, "AutomaticallyDisconnectNumberOfMinutes", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
                
                var disconnectMinuteUpDown = new UIStepperCell(0, 60000);
                disconnectMinuteUpDown.NativeStepper.Bind("value", DataSourceSettingsModel, "AutomaticallyDisconnectNumberOfMinutes", null);
                autoCloseRow.AddCell(disconnectMinuteEdit);
                autoCloseRow.AddCell(disconnectMinuteUpDown);

                // Labels the unit of the minutes value that sits before it in the same row.
                var minutes = new UILabelCell(UIResources.lblMinutes, 40, false);
                autoCloseRow.AddCell(minutes);

                // The only control in the second box; it sets NonAdministratorCanSynchronized.
                var enableAdminSynchronizersCheckbox = new UICheckBoxCell(UIResources.lblEnableSynchronizationByNonAdministrators);
                enableAdminSynchronizersCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, "NonAdministratorCanSynchronized", null);
                enableAdminSynchronizersRow.AddCell(enableAdminSynchronizersCheckbox);

                // Returns a new view built from both boxes each time the getter runs.
                return grid.GetView();
            }
        }
    }
}
