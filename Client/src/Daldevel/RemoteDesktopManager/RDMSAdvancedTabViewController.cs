/*
 * Builds the advanced tab of a data source's settings in code and keeps it in step with the model
 * through Cocoa bindings. LoadView computes OfflineModeAvailable and starts observing the model's
 * caching type, so OnCacheChanged can recompute that flag when the caching type changes. It then
 * lays out rows in a grid. Each row's controls are bound to ConnectionDataSource key paths and are
 * hidden while the model's Enabled is false. The manage-cache button, hooked up in LoadView and
 * unhooked in Release, sends the data source to the offline cache diagnosis action.
 */
using System;
using AppKit;
using Client.Scaffolds;
using Client;
using Client.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class RDMSAdvancedTabViewController : BgalvoTecSourceViewController
	{
		/// <summary>
		/// Export makes the property key-value coding compliant, so every binding key path below
		/// that starts with ConnectionDataSource resolves through it. The getter's as cast yields
		/// null for any other model type.
		/// </summary>
		[Export ("ConnectionDataSource")]
		public new RDMSConnectionDataSourceModel ConnectionDataSource {
			get { return base.ConnectionDataSource as RDMSConnectionDataSourceModel; }
			set { base.ConnectionDataSource = value; }
		}

		public RDMSAdvancedTabViewController (RDMSConnectionDataSource dataSource) : base (dataSource)
		{
		}

		/// <summary>
		/// Kept in a field so Release can detach the same handler that LoadView attached.
		/// </summary>
		private UIButtonCell butManageCache;

		private bool offlineModeAvailable;

		/// <summary>
		/// The setter wraps the assignment in WillChangeValue and DidChangeValue so that observers
		/// of offlineModeAvailable are notified. A plain field write would change the value without
		/// telling bound controls.
		/// </summary>
		[Export ("offlineModeAvailable")]
		public bool OfflineModeAvailable {
			get { return offlineModeAvailable; }
			set {
				this.WillChangeValue ("offlineModeAvailable");
				offlineModeAvailable = value;
				this.DidChangeValue ("offlineModeAvailable");
			}
		}

		public override void LoadView ()
		{			
			// Sets the starting value before observation begins, because the observer fires only
			// on later changes to the caching type.
			OfflineModeAvailable = ConnectionDataSource.DataSource.SessionCachingType != SessionCachingType.None;

			// Observes the model's caching type with New and Old options and routes every change
			// to OnCacheChanged for as long as ObservingHandler keeps the observation.
			this.ObservingHandler.StartObserving (this.ConnectionDataSource, "self.sessionCachingTypeValue", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Old, this.OnCacheChanged);

			// The grid is named after the controller's class name, and every row below is added to
			// the one box created from it.
			var grid = new UIGrid.UIGrid (Class.Name);

			var row1 = grid.CreateBox ();

			var cachingModeLabel = new UILabelCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblCachingMode, 230);
			var cachingModePopUp = new UIPopUpButtonCell (210);
			// The popup takes its items from AvailableSessionCachingType and uses each item's text
			// as its title. Its selected value is bound two-way to sessionCachingTypeValue, which
			// is the key observed above.
			cachingModePopUp.NativeButton.Bind ("content", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AvailableSessionCachingType), null);
			cachingModePopUp.NativeButton.Bind ("contentValues", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AvailableSessionCachingType) + ".text", null);
			cachingModePopUp.NativeButton.Bind ("selectedValue", this, nameof(ConnectionDataSource) + ".sessionCachingTypeValue", null);
			// The NSNegateBoolean transformer turns Enabled into hidden. A disabled model
			// therefore hides the control, and this pattern repeats for every control in the tab.
			cachingModePopUp.NativeButton.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			row1.CreateStandardRow (cachingModeLabel, cachingModePopUp);

			var promptOfflineCheckBox = new UICheckBoxCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblPromptForOfflineModeOnStartup);
			promptOfflineCheckBox.NativeButton.Bind ("value", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AskOfflineMode), null);
			promptOfflineCheckBox.NativeButton.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			// The checkbox is clickable only while OfflineModeValue is true or nonzero, so asking
			// about offline mode at startup depends on the offline setting.
			promptOfflineCheckBox.NativeButton.Bind ("enabled", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.OfflineModeValue), null);
			// The 230-point spacer matches the width of the row labels, so the checkbox lines up
			// under the other controls instead of under the labels.
			row1.CreateCheckboxRow (
				new UISpaceCell (230),
				promptOfflineCheckBox);

			var pingMethodLabel = new UILabelCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblPingOnlineMethod, 230);
			var pingMethodPopUp = new UIPopUpButtonCell (210);
			pingMethodPopUp.NativeButton.Bind ("content", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AvailableReachableMethod), null);
			pingMethodPopUp.NativeButton.Bind ("contentValues", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AvailableReachableMethod) + ".text", null);
			pingMethodPopUp.NativeButton.Bind ("selectedValue", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.PingOnlineMethod), null);
			pingMethodPopUp.NativeButton.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			row1.CreateStandardRow (pingMethodLabel, pingMethodPopUp);

			var autoGoOfflineCheckBox = new UICheckBoxCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblAutoGoOffline);
			autoGoOfflineCheckBox.NativeButton.Bind ("value", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AutoGoOffline), null);
			autoGoOfflineCheckBox.NativeButton.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			row1.CreateCheckboxRow (
				new UISpaceCell (230),
				autoGoOfflineCheckBox);

			var autoDetectCheckBox = new UICheckBoxCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblAutoDetectServerReachability);
			autoDetectCheckBox.NativeButton.Bind ("value", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AutoDetectServerReachability), null);
			autoDetectCheckBox.NativeButton.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			row1.CreateCheckboxRow (
				new UISpaceCell (230),
				autoDetectCheckBox);

			var timeoutLabel = new UILabelCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionTimeout, 230);
			// The field range of 1 to 100 matches the stepper below. Both bind
			// Timeout, so either control updates the other.
			var timeoutField = new UINumFieldCell (50, 1, 100) { RightPadding = 1 };
			// Passes the bound value through NullToZeroTransformer. The stepper on the same key
			// stays in step without a transformer.
			timeoutField.NativeTextField.Bind ("value", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Timeout), new NSObjectExtensions.BindingOptions { ValueTransformer = new NullToZeroTransformer () });
			timeoutField.NativeTextField.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			var timeoutStepper = new UIStepperCell (1, 100);
			timeoutStepper.NativeStepper.Bind ("value", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Timeout), null);
			timeoutStepper.NativeStepper.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			var secondsLabel = new UILabelCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblSeconds, false);
			secondsLabel.NativeLabel.Alignment = NSTextAlignment.Left;
			row1.CreateStandardRow (
				timeoutLabel,
				timeoutField,
				timeoutStepper,
				secondsLabel
			);

			// ContinuouslyUpdatesValue writes AutoRefreshInterval on each keystroke instead of at end
			// of editing. The range of 0 to 1000 matches the stepper.
			var autoRefreshField = new UINumFieldCell (50, 0, 1000) { RightPadding = 1 };
			// Binds the field through the same NullToZeroTransformer as Timeout. The stepper below
			// updates AutoRefreshInterval through its own binding, so both controls always show
			// the same number.
			autoRefreshField.NativeTextField.Bind ("value", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AutoRefreshInterval), new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer () });
			autoRefreshField.NativeTextField.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			var autoRefreshStepper = new UIStepperCell (0, 1000);
			autoRefreshStepper.NativeStepper.Bind ("value", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.AutoRefreshInterval), null);
			autoRefreshStepper.NativeStepper.Bind ("hidden", this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.Enabled), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			var secLabel = new UILabelCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblSec, false);
			secLabel.NativeLabel.Alignment = NSTextAlignment.Left;
			row1.CreateStandardRow (
				new UILabelCell (Daldevel.RemoteDesktopManager.Properties.UIResources.lblAutoRefresh, 230),
				autoRefreshField,
				autoRefreshStepper,
				secLabel
			);

			// Kept in the butManageCache field, so Release can remove the same handler.
			this.butManageCache = new UIButtonCell (Daldevel.RemoteDesktopManager.Properties.UIResources.butManageCache, false);
			this.butManageCache.Activated += this.OnActionSpecificCache;

			row1.CreateStandardRow (
				new UISpaceCell (230),
				this.butManageCache
			);

			// Embed UI
			View = new BaseView (new CoreGraphics.CGRect (0, 0, 660, 200));
			// Places the grid inside the 660 by 200 point view created just above, which becomes
			// this controller's view.
			grid.EmbedUnder (View);
		}

		/// <summary>
		/// The base runs first. When it refuses, this returns false and leaves the button handler
		/// attached. Otherwise the handler is removed so the button cell no longer points back to
		/// this controller.
		/// </summary>
		public override bool Release ()
		{
			if (!base.Release ()) {
				return false;
			}

			if (this.butManageCache != null) {
				this.butManageCache.Activated -= this.OnActionSpecificCache;
			}

			return true;
		}

		/// <summary>
		/// Passes the whole data source to the offline cache diagnosis action.
		/// </summary>
		void OnActionSpecificCache (object sender, EventArgs e)
		{
			Kernel.ActionService.DiagnoseOfflineCache (this.DataSource);
		}

		/// <summary>
		/// Ignores the key and the change dictionary and reads the model's current caching type, so
		/// the flag reflects the latest state however many changes arrive.
		/// </summary>
		void OnCacheChanged (string key, NSObject sender, NSDictionary change)
		{
			OfflineModeAvailable = ConnectionDataSource.DataSource.SessionCachingType != SessionCachingType.None;
		}
	}
}
