/*
 * Builds the web browser settings tab: a private-session mode popup plus show-toolbar and show-URL
 * checkboxes, all bound to ConnectionModel.Web. Each control's enabled state is bound to the
 * EnableEdit property. In batch edit, an extra override checkbox is bound to OverrideSettings,
 * whose setter recalculates EnableEdit, so the controls unlock only once overriding is chosen.
 * Outside batch edit they are always editable.
 */
using CoreGraphics;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class WebBrowserConnectionSettingsTabViewController : BaseSettingsViewController
	{
		bool enableEdit = false;
		
		/// <summary>
		/// Exported with explicit WillChangeValue and DidChangeValue calls so the "enabled"
		/// bindings on the controls are told when the value changes.
		/// </summary>
		[Export("enableEdit")]
		public bool EnableEdit 
		{ 
			get { return this.enableEdit;}
			set
			{
				this.WillChangeValue("enableEdit");
				this.enableEdit = value;
				this.DidChangeValue("enableEdit");
			}
		}
		
		bool overrideSettings = false;
		
		[Export("overrideSettings")]
		public bool OverrideSettings
		{
			get { return this.overrideSettings;}
			set
			{
				// SetControlStates runs inside the change notification, so toggling override also
				// updates EnableEdit and every control bound to it.
				WillChangeValue("overrideSettings");
				this.overrideSettings = value;
				SetControlStates();
				DidChangeValue("overrideSettings");
			}
		}
		
		
		public WebBrowserConnectionSettingsTabViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor) { }
		
		public override void LoadView()
		{
			base.LoadView();

			BindingOptions bindingOption = new BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() };

			var grid = new Daldevel.UIGrid.UIGrid(this.Class.Name);
			var box = grid.CreateBox(false);
			
			if (this.BatchEdit)
			{
				UICheckBoxCell overrideSettings = new UICheckBoxCell(UIResources.lblOverride);
				overrideSettings.NativeButton.Bind("value", this, "self.overrideSettings", null);
				
				box.CreateCheckboxRow(overrideSettings);
			}
				
			var combobox = new UIPopUpButtonCell(200);
			// The popup takes its items from availablePrivateSessionModes, shows their text, and
			// writes the user's choice to selectedPrivateSessionModeValue.
			combobox.NativeButton.Bind("content", this, "self.connectionModel.web.availablePrivateSessionModes", null);
			combobox.NativeButton.Bind("contentValues", this, "self.connectionModel.web.availablePrivateSessionModes.text", null);
			combobox.NativeButton.Bind("selectedObject", this, "self.connectionModel.web.selectedPrivateSessionModeValue", null);
			combobox.NativeButton.Bind("enabled", this, "self.enableEdit", null);
			
			box.CreateStandardRow(new UILabelCell(UIResources.lblPrivateSessionIncognito, 300, true), combobox);

			var chkShowToolbar = new UICheckBoxCell(UIResources.lblShowToolbar);
			chkShowToolbar.NativeButton.Bind("value", this, "self.connectionModel.web.showToolbar", null);
			chkShowToolbar.NativeButton.Bind("enabled", this, "self.enableEdit", null);
			box.CreateCheckboxRow(new UISpaceCell(300), chkShowToolbar);
			
			var chkShowUrl = new UICheckBoxCell(UIResources.lblShowUrl);
			chkShowUrl.NativeButton.Bind("value", this, "self.connectionModel.web.showUrl", null);
			chkShowUrl.NativeButton.Bind("enabled", this, "self.enableEdit", null);
			box.CreateCheckboxRow(new UISpaceCell(300), chkShowUrl);
			
			var minSize = grid.GetMinimumSize(false, false);
			// The width is fixed at 500 points; the height comes from the grid's minimum.
			this.PreferredContentSize = new CGSize(500, minSize.Height);
			
			grid.EmbedUnder(this.View);
			
			// Sets the initial enabled state after binding, since enableEdit starts false and
			// would otherwise leave every control disabled.
			SetControlStates();
		}
		
		void SetControlStates()
		{
			// For example, batch edit with override unchecked gives false, while a single-entry
			// edit gives true whatever override holds.
			this.EnableEdit = !this.BatchEdit || this.OverrideSettings;
		}
		
	}
}
