/*
 * Builds the logs settings tab as one grid box whose controls are wired with Cocoa bindings to key
 * paths under dataSourceSettingsModel on this controller, so edits reach the model without event
 * handlers. LoadView creates every cell and binding first, then creates the view, embeds the grid
 * in it and resizes the view to the grid's minimum size. Each dependent checkbox and the day-count
 * controls are enabled only while their parent checkbox is on.
 */
using CoreGraphics;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Logs tab of the data source settings; the ConnectionEngine goes straight to the base
	/// constructor.
	/// </summary>
	public class DataSourceSettingsLogsTabViewController : BgalvoTecSourceSettingsViewController  
	{ 
		public DataSourceSettingsLogsTabViewController(ConnectionEngine engine) : base(engine)
		{
		}

        /// <summary>
        /// The cells are built before the view exists, because they only need this controller as
        /// the binding target; View is needed only from the embedding step on.
        /// </summary>
        public override void LoadView()
        {
            var uigrid = new UIGrid.UIGrid(Class.Name);

            var box1 = uigrid.CreateBox();

            var uiAutomaticFlagAsClosedAfter = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAutomaticFlagAsClosedAfter , 300) {TopPadding=9};
            // This flag also drives the enabled binding of the days field and the stepper, so
            // unchecking it greys out both.
            uiAutomaticFlagAsClosedAfter.NativeButton.Bind("value", this, "self.dataSourceSettingsModel.flagAsClosedAutomatically");

            var uiFlagAsClosedAutomaticallyDaysTextBox = new UINumFieldCell(50, 1, 365) {RightPadding = 1};
            
            // ContinuouslyUpdatesValue pushes each keystroke to the model instead of waiting for
            // the edit to end, and NullToZeroTransformer converts the value whenever the field is
            // cleared.
            uiFlagAsClosedAutomaticallyDaysTextBox.NativeTextField.Bind("value", this, "self.dataSourceSettingsModel.flagAsClosedAutomaticallyDays", new BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer =  new NullToZeroTransformer() });
            uiFlagAsClosedAutomaticallyDaysTextBox.NativeTextField.Bind("enabled", this, "self.dataSourceSettingsModel.flagAsClosedAutomatically");

            var uiFlagAsClosedAutomaticallyDaysStepper = new UIStepperCell(1, 365);
            // The stepper binds to the same days key path as the text field, so stepping updates
            // the field and typing moves the stepper; both cells get the same 1 and 365 arguments.
            uiFlagAsClosedAutomaticallyDaysStepper.NativeStepper.Bind("value", this, "self.dataSourceSettingsModel.flagAsClosedAutomaticallyDays");
            uiFlagAsClosedAutomaticallyDaysStepper.NativeStepper.Bind("enabled", this, "self.dataSourceSettingsModel.flagAsClosedAutomatically");

            var uiLabel = new UILabelCell(UIResources.lblUnitOfTimeDays, false);
            uiLabel.NativeLabel.Alignment = NSTextAlignment.Left;

            // Cells sit left to right in this order on one row: checkbox, day count, stepper, days
            // label.
            box1.CreateStandardRow(uiAutomaticFlagAsClosedAfter, uiFlagAsClosedAutomaticallyDaysTextBox, uiFlagAsClosedAutomaticallyDaysStepper, uiLabel);

            var uiConnectionlLogUserTypescb = new UIPopUpButtonCell(280);
            // The popup gets its items from availableConnectionLogUserTypes and its titles from
            // each item's text key; the selection binds to the item object itself, not an index.
            uiConnectionlLogUserTypescb.NativeButton.Bind("content", this, "self.dataSourceSettingsModel.availableConnectionLogUserTypes");
            uiConnectionlLogUserTypescb.NativeButton.Bind("contentValues", this, "self.dataSourceSettingsModel.availableConnectionLogUserTypes.text");
            uiConnectionlLogUserTypescb.NativeButton.Bind("selectedObject", this, "self.dataSourceSettingsModel.connectionLogUserType");

            // The label keeps the popup aligned with the checkbox column above it, because both
            // use a width of 300.
            box1.CreateStandardRow(new UILabelCell(UIResources.lblCreatedModifiedByUserType, 300, true), uiConnectionlLogUserTypescb);
            
            var uiOpenCommentPrompcb = new UICheckBoxCell(UIResources.lblOpenCommentPrompt,300);
            uiOpenCommentPrompcb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.openCommentPrompt");
            box1.CreateCheckboxRow(uiOpenCommentPrompcb);

            var uiOpenCommentIsRequiredcb = new UICheckBoxCell(UIResources.lblOpenCommentIsRequired,300);
            uiOpenCommentIsRequiredcb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.openCommentIsRequired");
            // Only enabled is tied to the parent prompt, so turning the prompt off greys this box
            // out but leaves its stored value unchanged.
            uiOpenCommentIsRequiredcb.NativeControl.Bind("enabled", this, "self.dataSourceSettingsModel.openCommentPrompt");
            // The 30-wide space cell indents each dependent checkbox under its prompt.
            box1.CreateCheckboxRow(new UISpaceCell(30), uiOpenCommentIsRequiredcb);

            // The same ticket-number label is used in three rows, so only the key path and the
            // parent row set them apart.
            var uiTicketNumberIsRequiredOpencb = new UICheckBoxCell(UIResources.lblTicketNumberIsRequired,300);
            uiTicketNumberIsRequiredOpencb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.ticketNumberIsRequiredOnOpen");
            uiTicketNumberIsRequiredOpencb.NativeControl.Bind("enabled", this, "self.dataSourceSettingsModel.openCommentPrompt");
            box1.CreateCheckboxRow(new UISpaceCell(30), uiTicketNumberIsRequiredOpencb);
            
            var uiCloseCommentPrompcb = new UICheckBoxCell(UIResources.lblCloseCommentPrompt,300);
            uiCloseCommentPrompcb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.closeCommentPrompt");
            box1.CreateCheckboxRow(uiCloseCommentPrompcb);

            var uiCloseCommentIsRequiredcb = new UICheckBoxCell(UIResources.lblCloseCommentIsRequired,300);
            uiCloseCommentIsRequiredcb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.closeCommentIsRequired");
            uiCloseCommentIsRequiredcb.NativeControl.Bind("enabled", this, "self.dataSourceSettingsModel.closeCommentPrompt");
            box1.CreateCheckboxRow(new UISpaceCell(30), uiCloseCommentIsRequiredcb);

            var uiTicketNumberIsRequiredClosecb = new UICheckBoxCell(UIResources.lblTicketNumberIsRequired,300);
            uiTicketNumberIsRequiredClosecb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.ticketNumberIsRequiredOnClose");
            uiTicketNumberIsRequiredClosecb.NativeControl.Bind("enabled", this, "self.dataSourceSettingsModel.closeCommentPrompt");
            box1.CreateCheckboxRow(new UISpaceCell(30), uiTicketNumberIsRequiredClosecb);

            var uiCredentialViewedPrompcb = new UICheckBoxCell(UIResources.lblPromptForCommentOnCredentialsViewed,300);
            uiCredentialViewedPrompcb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.credentialViewedPrompt");
            box1.CreateCheckboxRow(uiCredentialViewedPrompcb);

            var uiCredentialViewedCommentIsRequiredcb = new UICheckBoxCell(UIResources.lblCredentialsViewedCommentIsRequired,300);
            uiCredentialViewedCommentIsRequiredcb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.credentialViewedCommentIsRequired");
            uiCredentialViewedCommentIsRequiredcb.NativeControl.Bind("enabled", this, "self.dataSourceSettingsModel.credentialViewedPrompt");
            box1.CreateCheckboxRow(new UISpaceCell(30), uiCredentialViewedCommentIsRequiredcb);

            var uiTicketNumberIsRequiredCredentialViewedcb = new UICheckBoxCell(UIResources.lblTicketNumberIsRequired,300);
            uiTicketNumberIsRequiredCredentialViewedcb.NativeControl.Bind("value", this, "self.dataSourceSettingsModel.ticketNumberIsRequiredOnCredentialViewed");
            uiTicketNumberIsRequiredCredentialViewedcb.NativeControl.Bind("enabled", this, "self.dataSourceSettingsModel.credentialViewedPrompt");
            box1.CreateCheckboxRow(new UISpaceCell(30), uiTicketNumberIsRequiredCredentialViewedcb);
                        
            // Creates the controller's view with a 600 by 550 frame so the grid has a view to
            // embed under.
            LoadView(new CGRect(0, 0, 600, 550));


            uigrid.EmbedUnder(View);
            // The starting frame is replaced by the grid's minimum size, so the tab fits its
            // content.
            View.SetFrameSize(uigrid.GetMinimumSize());
        }

		
	}
}
