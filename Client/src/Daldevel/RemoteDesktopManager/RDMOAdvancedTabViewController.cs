/*
 * Builds, in code, a tab for a connection's caching settings: popups for caching mode and ping
 * method, a checkbox for the offline-mode prompt, a number field and stepper for the auto-refresh
 * interval, and a cache button. Each control is bound by key path through this controller
 * ("DataSource.*" and "isReadOnly"), so edits go straight to the data source. LoadView also keeps
 * OfflineModeAvailable in step with SessionCachingType through an observer. Release undoes the
 * button's event hookup that LoadView made.
 */
using System;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client.Scaffolds;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Builds its whole view in code in LoadView rather than from a nib.
    /// </summary>
    public class RDMOAdvancedTabViewController : BgalvoTecSourceViewController
    {		
		/// <summary>
		/// Stays null until LoadView runs, which is why Release checks it before detaching the
		/// handler.
		/// </summary>
		UIButtonCell purgeCache;

		public RDMOAdvancedTabViewController(RDMOConnectionDataSource dataSource): base(dataSource)
		{
		}

		/// <summary>
		/// The "as" cast makes the getter return null when the base value is some other type;
		/// LoadView dereferences it at once, so it must hold an RDMOConnectionDataSourceModel
		/// before the view loads.
		/// </summary>
		public RDMOConnectionDataSourceModel ConnectionDataSource
		{
			get
			{
				return base.ConnectionDataSource as RDMOConnectionDataSourceModel;
			}
			set
			{
				base.ConnectionDataSource = value;
			}
		}

		bool offlineModeAvailable;
		/// <summary>
		/// The setter brackets the assignment with WillChangeValue and DidChangeValue, so anything
		/// bound to "offlineModeAvailable" is notified; for example, a switch from NoCache to
		/// another caching type sends false to true.
		/// </summary>
		[Export("offlineModeAvailable")]
		public bool OfflineModeAvailable
		{
			get
			{
				return offlineModeAvailable;
			}
			set
			{
				this.WillChangeValue("offlineModeAvailable");
				offlineModeAvailable = value;
				this.DidChangeValue("offlineModeAvailable");
			}
		}

        public override void LoadView()
        {
			// Set before observing, because the observer has no Initial option and first fires
			// only on a change.
			OfflineModeAvailable = this.ConnectionDataSource.DataSource.SessionCachingType != SessionCachingType.NoCache;
			// The handler ignores the change dictionary and recomputes the flag from the current
			// SessionCachingType, so Old and New are requested but not read.
			ObservingHandler.StartObserving(ConnectionDataSource, "DataSource.SessionCachingType", Foundation.NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Old, (keyPath, observable, change) =>
			{
				OfflineModeAvailable = this.ConnectionDataSource.DataSource.SessionCachingType != SessionCachingType.NoCache;
			});
            // The grid takes the runtime class name of this controller.
            var uiGrid = new UIGrid.UIGrid(this.Class.Name);
            var section1 = uiGrid.CreateBox(null);

            // Inverts isReadOnly, so each control is enabled only while the data source is
            // editable.
            var bindingOptionsNegate = new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            var onlineCacheMode = new UIPopUpButtonCell(220);
            onlineCacheMode.NativeButton.Bind("SelectedObject", this, "DataSource.SessionCachingType", null);
            // The choices come from AvailableCachingType while the selection writes
            // SessionCachingType, so picking an item also fires the observer above and updates
            // OfflineModeAvailable.
            onlineCacheMode.NativeButton.Bind("ContentArray", this, "DataSource.AvailableCachingType", null);
            onlineCacheMode.NativeButton.Bind("SelectedObject", this, "DataSource.SessionCachingType", null);
            onlineCacheMode.NativeButton.Bind("Enabled", this, "isReadOnly", bindingOptionsNegate);

            var tabOrderRow = section1.CreateStandardRow(
				new UILabelCell(UIResources.lblCachingMode, 250, true),
				onlineCacheMode
			);

			var promptOfflineMode = new UICheckBoxCell(UIResources.lblPromptForOfflineModeOnStartup);
			promptOfflineMode.NativeButton.Bind("Value", this, "DataSource.CachePromptOfflineMode", null);
			promptOfflineMode.NativeButton.Bind("Enabled", this, "isReadOnly", bindingOptionsNegate);

			// The space cell gets the same 250 that the label cells in the other rows get.
			section1.CreateCheckboxRow(new UISpaceCell(250), promptOfflineMode);

			var onlinePingMethod = new UIPopUpButtonCell(220);
			onlinePingMethod.NativeButton.Bind("SelectedObject", this, "DataSource.CachePingMethod", null);
			onlinePingMethod.NativeButton.Bind("ContentArray", this, "DataSource.AvailableCachePing", null);
			onlinePingMethod.NativeButton.Bind("SelectedObject", this, "DataSource.CachePingMethod", null);
			onlinePingMethod.NativeButton.Bind("Enabled", this, "isReadOnly", bindingOptionsNegate);

			var cachePingMethodRow = section1.CreateStandardRow(
				new UILabelCell(UIResources.lblPingOnlineMethod, 250, true),
				onlinePingMethod
			);

            // The field and the stepper share the 0 to 1000 range and the same key, so they stay
            // in step.
            var numCache = new UINumFieldCell(50, 0, 1000) { RightPadding = 1 };
            // ContinuouslyUpdatesValue pushes each edit to the key while typing, so the stepper
            // bound to the same key follows without waiting for editing to end.
            var valueTransformer = new NullToZeroTransformer();
            numCache.NativeTextField.Bind("Value", this, "DataSource.AutoRefreshCacheInterval",
                new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = valueTransformer });
			numCache.NativeTextField.Bind("Enabled", this, "isReadOnly", bindingOptionsNegate);

			var stepCache = new UIStepperCell(0, 1000);
			// Unlike the text field, the stepper binding passes no transformer.
			stepCache.NativeStepper.Bind("Value", this, "DataSource.AutoRefreshCacheInterval", null);
			stepCache.NativeStepper.Bind("Enabled", this, "isReadOnly", bindingOptionsNegate);


			var labelCache = new UILabelCell(UIResources.lblSec, false);
			labelCache.NativeLabel.Alignment = NSTextAlignment.Left;

			var autoRefreshRow = section1.CreateStandardRow(
				new UILabelCell(UIResources.lblAutoRefresh, 250, true),
				numCache, 
				stepCache, 
				labelCache
			);

			// Kept in a field so Release can detach the handler.
			purgeCache = new UIButtonCell(UIResources.butManageCache, false);
			// Each click runs HandlePurgeCachedActivated.
			purgeCache.NativeButton.Activated += HandlePurgeCachedActivated;

            var manageCache = section1.CreateStandardRow(new UISpaceCell(250), purgeCache);



			// The grid is embedded under this view only after all rows exist. 660 by 200 is the
			// starting frame.
			this.View = new BaseView(new CGRect(0, 0, 660, 200));

            var scrollView = uiGrid.EmbedUnder(this.View);
        }

        /// <summary>
        /// Returns false and leaves the handler attached when the base release fails; otherwise
        /// returns true, including when LoadView never ran and purgeCache is null.
        /// </summary>
        public override bool Release()
        {
            // The handler is detached only when the base release succeeds.
            if (!base.Release())
            {
                return false;
            }

            if (this.purgeCache != null)
            {
				this.purgeCache.NativeButton.Activated -= HandlePurgeCachedActivated;
			}
        
			return true;
		}

		/// <summary>
		/// Passes the inherited DataSource, not ConnectionDataSource, to the action service for the
		/// offline cache.
		/// </summary>
		void HandlePurgeCachedActivated(object sender, EventArgs e)
        {
            Kernel.ActionService.DiagnoseOfflineCache(DataSource);
        }


    }
}
