/*
 * Builds the Advanced tab of a web browser connection editor as a UIGrid. It holds checkboxes and
 * fields bound to self.connectionModel.web, plus a refresh interval kept in a local property.
 * During batch edit an Override checkbox drives OverrideEdit, which recomputes EnableEdit and so
 * enables or disables every bound control. Observers on displayMode and webBrowserApplication call
 * SetControlStates to show the user data path row. OnBeforeOKClick then copies the local refresh
 * interval back into the connection.
 */
#pragma warning disable 1591,0169

using AppKit;
using CoreGraphics;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Databases;
using RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public class WebBrowserConnectionAdvancedTabViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Local copy of the refresh interval the field and stepper edit; it reaches the connection
		/// only in OnBeforeOKClick.
		/// </summary>
		private int automaticRefreshTime;
        private UIRow dataPathRow;
        private bool enableEdit = false;
        private bool overrideEdit = false;

        public WebBrowserConnectionAdvancedTabViewController (Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base (engine, descriptor)
        {
        }

        [Export("enableEdit")]
        public bool EnableEdit
        {
            get
            {
                return enableEdit;
            }
            set
            {
                WillChangeValue("enableEdit");
                enableEdit = value;
                DidChangeValue("enableEdit");
            }
        }

        [Export("overrideEdit")]
        public bool OverrideEdit
        {
            get {return overrideEdit;}
            set {
                WillChangeValue("overrideEdit");
                overrideEdit = value;
                // SetControlStates runs inside the change notification and recomputes EnableEdit,
                // so checking Override immediately enables the other controls.
                SetControlStates();
                DidChangeValue("overrideEdit");
            }
        }

		[Export("automaticRefreshTime")]
		private int AutomaticRefreshTime
		{
			get { return automaticRefreshTime; }
			set {
				WillChangeValue("automaticRefreshTime");
				automaticRefreshTime = value;
				DidChangeValue("automaticRefreshTime");
			}
		}

		public override void LoadView ()
		{
			base.LoadView ();
            var updateContinuouslyTypeId = new BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() };
			var uiGrid = new UIGrid.UIGrid (this.Class.Name);

            var uiBox = uiGrid.CreateBox(false);

			// The Override row exists only in batch edit; elsewhere OverrideEdit stays false and
			// EnableEdit resolves to true.
			if (BatchEdit)
			{
				var cbOverride = new UICheckBoxCell(UIResources.lblOverride);
                cbOverride.NativeButton.Bind("value", this, "self.overrideEdit");

				uiBox.CreateCheckboxRow(cbOverride);
			}

			var cbRefresh = new UICheckBoxCell (UIResources.lblAutomaticRefresh, 140);
			cbRefresh.NativeButton.Bind ("value", this, "self.connectionModel.web.automaticRefresh");
			cbRefresh.NativeButton.Bind("enabled", this, "self.enableEdit");
			cbRefresh.TopPadding = 8;

			var textRefresh = new UINumFieldCell(150, 0, 1000);
			AutomaticRefreshTime = ConnectionModel.Connection.Web.AutomaticRefreshTime;
			// A stored time of 0 means refresh is off, but the stepper's minimum is 1. For
			// example, a connection saved with 0 shows 1 in the field.
			if (AutomaticRefreshTime == 0)
			{
				AutomaticRefreshTime = 1;
			}
			textRefresh.NativeTextField.Bind("value", this, "self.automaticRefreshTime", updateContinuouslyTypeId);
			textRefresh.NativeTextField.Bind("enabled", this, "self.enableEdit");
			// Cocoa combines enabled and enabled2 bindings with AND, so the field is editable only
			// when editing is allowed and automatic refresh is checked.
			textRefresh.NativeTextField.Bind("enabled2", this, "self.connectionModel.web.automaticRefresh");
			textRefresh.RightPadding = 1;
			var stepperRefresh = new UIStepperCell (1, 1000);
			// Unlike the field, the stepper binding has no transformer, and its range is 1 to
			// 1000, while the field allows 0.
			stepperRefresh.NativeStepper.Bind ("value", this, "self.automaticRefreshTime");
			stepperRefresh.NativeStepper.Bind ("enabled", this, "self.enableEdit");
			stepperRefresh.NativeStepper.Bind ("enabled2", this, "self.connectionModel.web.automaticRefresh");

			var labelMinutes = new UILabelCell (UIResources.lblMinutes, 140, false);
			labelMinutes.NativeLabel.Alignment = NSTextAlignment.Left;

			uiBox.CreateStandardRow (cbRefresh, textRefresh, stepperRefresh, labelMinutes);

			var cbIgnoreCertErrors = new UICheckBoxCell (UIResources.lblIgnoreCertificateErrors);
			cbIgnoreCertErrors.NativeButton.Bind ("value", this, "self.connectionModel.web.ignoreCertificateErrors");
			cbIgnoreCertErrors.NativeButton.Bind("enabled", this, "self.enableEdit");

			uiBox.CreateCheckboxRow (cbIgnoreCertErrors);

            var cbGatewayWildcard = new UICheckBoxCell (UIResources.lblAllowAnyAdditionalHostsWithDaldevelGateway);
            cbGatewayWildcard.NativeButton.Bind ("value", this, "self.connectionModel.web.allowAnyAdditionalHosts");
            cbGatewayWildcard.NativeButton.Bind("enabled", this, "self.enableEdit");

            uiBox.CreateCheckboxRow (cbGatewayWildcard);

            var cbUserDataPath = new UICheckBoxCell (UIResources.lblUserDataPath, 140);
            cbUserDataPath.NativeButton.Bind ("value", this, "self.connectionModel.web.useUserDataPath");
            cbUserDataPath.NativeButton.Bind("enabled", this, "self.enableEdit");
            cbUserDataPath.TopPadding = 8;

            var userDataPath = new UITextFieldCell();
            userDataPath.NativeTextField.Bind("value", this, "self.connectionModel.web.userDataPath", new BindingOptions {ContinuouslyUpdatesValue = true});
            userDataPath.NativeTextField.Bind("enabled", this, "self.connectionModel.web.useUserDataPath");
            userDataPath.NativeTextField.Bind("enabled2", this, "self.enableEdit");

            // The row is kept so SetControlStates can toggle its visibility; it must be assigned
            // before the Initial observer below fires.
            dataPathRow = uiBox.CreateStandardRow (cbUserDataPath, userDataPath);

			var minimumSize = uiGrid.GetMinimumSize();
			// The width is fixed at 500 and only the height follows the grid's minimum size.
			PreferredContentSize = new CGSize(500, minimumSize.Height);

            uiGrid.EmbedUnder (this.View);

            // Initial makes this observer call SetControlStates right away, setting the row's
            // visibility before the view is shown.
            ObservingHandler.StartObserving (ConnectionModel, "displayMode", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Initial, SetControlStates);
            ObservingHandler.StartObserving (ConnectionModel, "webBrowserApplication", NSKeyValueObservingOptions.New, SetControlStates);

            // Sets the starting edit state explicitly, since OverrideEdit's setter may not have
            // run yet.
            EnableEdit = !BatchEdit || OverrideEdit;
		}

		public override bool OnBeforeOKClick ()
		{
			if (!base.OnBeforeOKClick ()) {
				return false;
			}
			// Example: with automatic refresh checked and the field at 15, 15 is saved; unchecked,
			// 0 is saved whatever the field shows. A false result from the base check stops the OK
			// without touching the time.
			if (ConnectionModel.Connection.Web.AutomaticRefresh) {
				ConnectionModel.Connection.Web.AutomaticRefreshTime = AutomaticRefreshTime;
			} else {
				ConnectionModel.Connection.Web.AutomaticRefreshTime = 0;
			}
			return true;
		}

        private void SetControlStates ()
        {
            // The user data path row is visible only for the embedded browser shown in a tab; any
            // other application or display mode hides it.
            dataPathRow.Visible = ConnectionModel.Connection.WebBrowserApplication == WebBrowserApplication.Embedded && ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.Tab;
            EnableEdit = !BatchEdit || OverrideEdit;
        }
	}
}
