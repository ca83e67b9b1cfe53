/*
 * Builds the advanced tab of the SQL Server data source editor on macOS. LoadView lays out a grid
 * of rows whose controls are tied through Cocoa bindings to key paths under ConnectionDataSource
 * and Client.Context, so edits reach the data source without explicit handlers. Two buttons are
 * the only event-driven controls: one runs the offline cache diagnosis, the other opens a sheet
 * that edits the data source's advanced parameters, limited to a fixed list of setting names.
 * LoadView also starts observing the session caching type so OfflineModeAvailable stays current,
 * and Release detaches the button handlers once the base class agrees to release.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Windows.Forms;

	using Foundation;
	using AppKit;
	using CoreGraphics;

	using Client;
	using Client.Scaffolds;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.DataSources;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.UIGrid;

	public partial class SQLServerAdvancedTabViewController : BgalvoTecSourceViewController
	{
		/// <summary>
		/// The data source goes straight to the base class; this controller keeps no copy of it.
		/// </summary>
		public SQLServerAdvancedTabViewController(SQLServerConnectionDataSource dataSource) : base(dataSource)
		{
		}

		/// <summary>
		/// Re-exposes the base property under the SQL Server model type so that binding key paths
		/// beginning with "ConnectionDataSource" reach members such as
		/// PromptForOfflineModeOnStartup. The getter's cast throws InvalidCastException if the base
		/// holds another model type.
		/// </summary>
		public new SQLServerConnectionDataSourceModel ConnectionDataSource 
		{
			get { return (SQLServerConnectionDataSourceModel)base.ConnectionDataSource; }
			set { base.ConnectionDataSource = value; }
		}

		/// <summary>
		/// Kept as fields only so Release can detach the Activated handlers that LoadView adds.
		/// </summary>
		UIButtonCell _cacheButton;
		UIButtonCell _advancedButton;

		private bool _offlineModeAvailable { get; set; }
		/// <summary>
		/// Exported for Objective-C key-value coding. The setter brackets the change with
		/// WillChangeValue and DidChangeValue so observers of "offlineModeAvailable" are notified,
		/// because the backing auto-property raises nothing itself.
		/// </summary>
		[Export("offlineModeAvailable")]
		public bool OfflineModeAvailable
		{
			get { return this._offlineModeAvailable; }
			set
			{
				WillChangeValue("offlineModeAvailable");
				this._offlineModeAvailable = value;
				DidChangeValue("offlineModeAvailable");
			}
		}

		/// <summary>
		/// Names of the Host settings passed to the advanced-settings sheet in ShowAdvanced; nameof
		/// keeps them in step with the Host members.
		/// </summary>
		private readonly string[] _sqlAdvancedSettings = new string[]
			{
				nameof(Host.LoginTimeout),
				nameof(Host.ConnectionTimeout),
				nameof(Host.CommandTimeout),
				nameof(Host.ConnectionStringEx),
				nameof(Host.ConnectionStringExFormat),
				nameof(Host.Encrypt),
				nameof(Host.PoolEnabled),
				nameof(Host.PoolMaxSize),
				nameof(Host.PoolMinSize),
				nameof(Host.PoolLifeTime),
				nameof(Host.ApplicationName),
			};

		public override void LoadView()
		{
			// Computed up front because the observer registered next fires only on later changes;
			// for example, a caching type of None gives false.
			OfflineModeAvailable = ConnectionDataSource.DataSource.SessionCachingType != SessionCachingType.None;

			// Asks for both old and new values, but ObserveValue ignores them and recomputes from
			// the data source.
			ObservingHandler.StartObserving(ConnectionDataSource, nameof(ConnectionDataSource.SessionCachingType), NSKeyValueObservingOptions.Old | NSKeyValueObservingOptions.New, ObserveValue);

			var grid = new UIGrid(Class.Name);

			var box = grid.CreateBox();

			// negateBinding flips a boolean through AppKit's negate transformer. nullToZero pushes
			// each keystroke to the model and passes values through NullToZeroTransformer.
			var negateBinding = new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };
			var nullToZero = new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() };

			var cachingMode = new UIPopUpButtonCell(210);
			// The pop-up takes its values and display objects from the visible caching types and
			// its selection from the description key path, so picking an entry writes the
			// description back.
			cachingMode.NativeButton.Bind(AppkitConstants.ContentValues, this, nameof(ConnectionDataSource) + "." + AppkitConstants.VisibleSessionCachingTypes, null);
			cachingMode.NativeButton.Bind(AppkitConstants.ContentObjects, this, nameof(ConnectionDataSource) + "." + AppkitConstants.VisibleSessionCachingTypes + "." + AppkitConstants.Description, null);
			cachingMode.NativeButton.Bind(AppkitConstants.SelectedValue, this, nameof(ConnectionDataSource) + "." + AppkitConstants.SessionCachingTypeDescription, null);
			// Each editable control's Enabled binding goes through negateBinding on the
			// Client.Context IsAdmin key path, so it is the inverse of that flag.
			cachingMode.NativeButton.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			box.CreateStandardRow(new UILabelCell(UIResources.lblCachingMode, 230, true), cachingMode);

			// The text field and the stepper share one key path and the same (1, 1000) pair, so
			// typing moves the stepper and stepping changes the text. Only the text field uses
			// nullToZero.
			var loginTimeout = new UINumFieldCell(50, 1, 1000) { RightPadding = 1.0f };
			loginTimeout.NativeTextField.Bind(AppkitConstants.Value, this, nameof(ConnectionDataSource) + "." + AppkitConstants.LoginTimeout, nullToZero);
			loginTimeout.NativeTextField.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			var stepperLoginTimeout = new UIStepperCell(1, 1000);
			stepperLoginTimeout.NativeStepper.Bind(AppkitConstants.Value, this, nameof(ConnectionDataSource) + "." + AppkitConstants.LoginTimeout, null);
			stepperLoginTimeout.NativeStepper.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			var secLoginTimeout = new UILabelCell(UIResources.lblSec);
			secLoginTimeout.NativeLabel.Alignment = NSTextAlignment.Left;
			box.CreateStandardRow(new UILabelCell(UIResources.lblConnectionTimeout, 230, true), loginTimeout, stepperLoginTimeout, secLoginTimeout);

			var connectionTimeout = new UINumFieldCell(50, 1, 1000) { RightPadding = 1.0f };
			connectionTimeout.NativeTextField.Bind(AppkitConstants.Value, this, nameof(ConnectionDataSource) + "." + AppkitConstants.ConnectionTimeout, nullToZero);
			connectionTimeout.NativeTextField.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			var stepperConnectionTimeout = new UIStepperCell(1, 1000);
			stepperConnectionTimeout.NativeStepper.Bind(AppkitConstants.Value, this, nameof(ConnectionDataSource) + "." + AppkitConstants.ConnectionTimeout, null);
			stepperConnectionTimeout.NativeStepper.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			var secConnectionTimeout = new UILabelCell(UIResources.lblSec);
			secConnectionTimeout.NativeLabel.Alignment = NSTextAlignment.Left;
			box.CreateStandardRow(new UILabelCell(UIResources.lblCommandTimeout, 230, true), connectionTimeout, stepperConnectionTimeout, secConnectionTimeout);

			// This pair uses (0, 1000) instead of (1, 1000), so the value can reach zero.
			var autoRefresh = new UINumFieldCell(50, 0, 1000) { RightPadding = 1.0f };
			autoRefresh.NativeTextField.Bind(AppkitConstants.Value, this, nameof(ConnectionDataSource) + "." + AppkitConstants.CommandTimeout, nullToZero);
			autoRefresh.NativeTextField.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			var stepperAutoRefresh = new UIStepperCell(0, 1000);
			stepperAutoRefresh.NativeStepper.Bind(AppkitConstants.Value, this, nameof(ConnectionDataSource) + "." + AppkitConstants.CommandTimeout, null);
			stepperAutoRefresh.NativeStepper.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			var secAutoRefresh = new UILabelCell(UIResources.lblSec);
			secAutoRefresh.NativeLabel.Alignment = NSTextAlignment.Left;
			box.CreateStandardRow(new UILabelCell(UIResources.lblAutoRefresh, 230, true), autoRefresh, stepperAutoRefresh, secAutoRefresh);

			var promptForOfflineModeOnStartup = new UICheckBoxCell(UIResources.lblPromptForOfflineModeOnStartup);
			promptForOfflineModeOnStartup.NativeButton.Bind(AppkitConstants.Value, this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.PromptForOfflineModeOnStartup), null);
			promptForOfflineModeOnStartup.NativeButton.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			box.CreateCheckboxRow(new UISpaceCell(230), promptForOfflineModeOnStartup);

			var isBetaUpgradeAllowed = new UICheckBoxCell(UIResources.lblAllowBetaDatabaseUpgrade);
			isBetaUpgradeAllowed.NativeButton.Bind(AppkitConstants.Value, this, nameof(ConnectionDataSource) + "." + nameof(ConnectionDataSource.IsBetaUpgradeAllowed), null);
			isBetaUpgradeAllowed.NativeButton.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			box.CreateCheckboxRow(new UISpaceCell(230), isBetaUpgradeAllowed);

			// Unlike the other controls, the cache button has no Enabled binding.
			_cacheButton = new UIButtonCell(UIResources.butManageCache, false);
			box.CreateStandardRow(new UISpaceCell(230), _cacheButton);
			_cacheButton.Activated += ManageCache;

			_advancedButton = new UIButtonCell(UIResources.butAdvancedSettings, false);
			_advancedButton.Activated += ShowAdvanced;
			_advancedButton.NativeButton.Bind(AppkitConstants.Enabled, this, nameof(Client) + "." + AppkitConstants.Client_Context + "." + AppkitConstants.IsAdmin, negateBinding);
			box.CreateStandardRow(new UISpaceCell(230), _advancedButton);

			// A fixed 660 by 400 view hosts the grid, which is embedded only after all rows have
			// been added.
			View = new BaseView(new CGRect(0, 0, 660, 400));
			grid.EmbedUnder(View);
		}

		public override bool Release()
		{
			// If the base refuses to release, the handlers stay attached and false is returned.
			if (!base.Release())
				return false;

			// The null checks cover a controller that is released before LoadView has run.
			if (_cacheButton != null)
				_cacheButton.Activated -= ManageCache;
			
			if (_advancedButton != null)
				_advancedButton.Activated -= ShowAdvanced;

			return true;
		}

		private void ManageCache(object sender, EventArgs e)
		{
			// Hands the underlying DataSource, not the model, to the action service.
			Kernel.ActionService.DiagnoseOfflineCache(DataSource);
		}

		private void ShowAdvanced(object sender, EventArgs e)
		{
			// The sheet gets the list of setting names and the current parameters. Results are
			// copied back only when the sheet returns OK, so Cancel leaves the data source
			// unchanged. Both casts throw if DataSource is not a DatabaseConnectionDataSource.
			var advancedController = new DataSourcesAdvancedSettingsController(_sqlAdvancedSettings)
			{
				AdvancedSettings = ((DatabaseConnectionDataSource)DataSource).AdvancedParameters
			};

			if (DialogHelper.RunSheetForController(advancedController) == DialogResult.OK)
			{
				((DatabaseConnectionDataSource)DataSource).AdvancedParameters = advancedController.AdvancedSettings;
			}
		}

		private void ObserveValue(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// Applies the same rule as LoadView; the change dictionary is never read.
			OfflineModeAvailable = ConnectionDataSource.DataSource.SessionCachingType != SessionCachingType.None;
		}
	}
}
