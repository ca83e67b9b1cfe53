/*
 * Edits the connection settings of one kind of data source and guards the save. AwakeFromNib wires
 * the account link, snapshots the server, user name, database name, offline mode and caching type,
 * and binds the two-factor view to this controller. OnBeforeOKClick later runs the base checks,
 * the required-field checks and an edition check. It then compares the current model against that
 * snapshot through IsClearOfflineCache. When caching or offline mode was on and an identity field
 * changed, the data source's offline cache is cleared before the save goes ahead.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Localization = Client.Localization;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.UIGrid;
using Foundation;
using CoreServices;
using Client;
using Client.Forms;
using Client.Scaffolds;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOConnectionTabViewController")]
	public class RDMOConnectionTabViewController : BgalvoTecSourceViewController
	{
		// Initial values, to clear the offline cache when they change
		private string _server;
		private string _userName;
		private string _dataSourceName;
		/// <summary>
		/// Together with _sessionCachingType, decides whether identity changes matter: with both at
		/// None, IsClearOfflineCache never asks for a cache clear.
		/// </summary>
		private OfflineMode _offlineMode;
		private SessionCachingType _sessionCachingType;

		#region Ctor

		public RDMOConnectionTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RDMOConnectionTabViewController (NSCoder coder) : base (coder)
		{
		}

		public RDMOConnectionTabViewController (RDMOConnectionDataSource dataSource) : base (Client.Resources.GeneralView, NSBundle.MainBundle, dataSource)
		{
		}

		#endregion

		#region Variables

		/// <summary>
		/// Three grid columns, each mapping a column id and a localized header to the model
		/// property named in DataPropertyName.
		/// </summary>
		private static readonly ColumnBinding[] defaultColumnBindings = new ColumnBinding[]
		{
			new ColumnBinding
			{
				Name = Client.Resources.ConnectionsListId,
				HeaderText = UIResources.gbDatabaseName,
				DataPropertyName = "Name"
			},
			new ColumnBinding
			{
				Name = Client.Resources.ConnectionsListDescription,
				HeaderText = UIResources.gbDescription,
				DataPropertyName = "Description"
			},
			new ColumnBinding
			{
				Name = Client.Resources.ConnectionsListSubscriptionType,
				HeaderText = UIResources.gbSubscriptionType,
				DataPropertyName = "SubscriptionTypeDescription"
			}
		};

		#endregion

		#region Outlets

		/// <summary>
		/// Opens a fixed web page through TrackingManager when the designer's create-data-source
		/// button is clicked.
		/// </summary>
		[Action ("butCreateDataSourceClick:")]
		void OnCreateNewDatasourceClick (NSObject sender)
		{
			TrackingManager.OpenUrl ("http://vendor.example/rdmonline");
		}

		[Outlet]
		private TwoFactorDataSourceView twoFactorDataSourceView { get; set; }

		[Outlet]
		private Client.Controls.RDMWebLink wlCreateNewAccount { get; set; }

		#endregion

		#region Base methods

		/// <summary>
		/// Disposes each outlet and sets it to null. The null checks make a repeated call do
		/// nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (twoFactorDataSourceView != null) {
				twoFactorDataSourceView.Dispose ();
				twoFactorDataSourceView = null;
			}

			if (wlCreateNewAccount != null) {
				wlCreateNewAccount.Dispose ();
				wlCreateNewAccount = null;
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// The as cast yields null when the base model is another type, and the members below then
		/// dereference it without a check.
		/// </summary>
		public RDMOConnectionDataSourceModel ConnectionDataSource {
			get { return base.ConnectionDataSource as RDMOConnectionDataSourceModel; }
		}

		/// <summary>
		/// Hides the base View. The direct cast throws InvalidCastException if the loaded view is
		/// not an RDMOConnectionTabView.
		/// </summary>
		public new RDMOConnectionTabView View {
			get { return (RDMOConnectionTabView)base.View; }
		}

		#endregion

		#region override methods

		/// <summary>
		/// Adds the Cache flag to the stored offline flags only when the caching value is 2. For
		/// example, a caching value of 2 gives OfflineModeValue | Cache, and any other value leaves
		/// the offline flags unchanged.
		/// </summary>
		private OfflineMode ConvertOfflineMode {
			get {
				var offlineMode = 
				    (OfflineMode)ConnectionDataSource.OfflineModeValue.Value |
				                   (ConnectionDataSource.SessionCachingTypeValue.Value == 2 ?
				                    OfflineMode.Cache : OfflineMode.None);
				return offlineMode;
			}  
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// On a development computer whose server differs from one fixed address, the link
			// opens a web page instead of starting account creation.
			wlCreateNewAccount.Click += (sender, e) => {
				if (Kernel.SystemService.IsDevelopmentComputer) {
					if (ConnectionDataSource.Server != "https://vendor.example") {
						TrackingManager.OpenUrl ("http://vendor.example/rdmonline");
						return;
					}
				}
				Kernel.ActionService.CreateRDMOAccount ();
			};

			// A data source of another type returns here, so the snapshot fields keep their
			// defaults and the two-factor bindings below are never made.
			var rdmoDataSource = this.DataSource as RDMOConnectionDataSource;
			if (rdmoDataSource == null) {
				return;
			}

			this._server = rdmoDataSource.Server;
			this._userName = rdmoDataSource.UserName;
			this._dataSourceName = rdmoDataSource.DataSourceName;

			this._offlineMode = rdmoDataSource.OfflineMode;
			this._sessionCachingType = rdmoDataSource.SessionCachingType;

			// A subscription type of 0 together with a known data source id is resolved by asking
			// the server, so the edition check in OnBeforeOKClick sees the real type.
			if ( rdmoDataSource.SubscriptionType == 0 && !String.IsNullOrEmpty (rdmoDataSource.DataSourceID)) {
				rdmoDataSource.SubscriptionType = rdmoDataSource.GetDataSourceSubscriptionType (rdmoDataSource.Server, "", rdmoDataSource.DataSourceID);
			}

			this.twoFactorDataSourceView.Bind ("datasourceViewModel".ToNSString (), this, "self", ObjectHelper.NSDictionaryEmpty);
			// The negate transformer sets hidden to the inverse of isNewDatasource, so the
			// two-factor view shows only while isNewDatasource is true.
			this.twoFactorDataSourceView.Bind ("hidden".ToNSString (), this, "self.isNewDatasource", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			this.twoFactorDataSourceView.Bind ("value".ToNSString (), this, "self.userInformations", ObjectHelper.NSDictionaryEmpty);
		}

		/// <summary>
		/// Checks run in a fixed order, and the first failure shows its message and returns false.
		/// The cache is cleared only after every check passes, so a rejected OK leaves the cache in
		/// place.
		/// </summary>
		public override bool OnBeforeOKClick ()
		{
			if (!base.OnBeforeOKClick ()) {
				return false;
			}

			// Validation

			if (string.IsNullOrWhiteSpace (ConnectionDataSource.Name)) {
				Kernel.UIService.ShowValidationMessage (MsgResources.TheDataSourceNameIsRequired);
				return false;
			}

			if (string.IsNullOrWhiteSpace (ConnectionDataSource.Server)) {
				Kernel.UIService.ShowValidationMessage (MsgResources.TheServerUrlIsRequired);
				return false;
			}

			if (string.IsNullOrWhiteSpace (ConnectionDataSource.DataSourceName)) {
				Kernel.UIService.ShowValidationMessage (MsgResources.TheDatabaseNameIsRequired);
				return false;
			}

			// Outside the enterprise edition, Enterprise and Pro subscriptions are refused after
			// the feature-not-supported message is shown.
			if (!Kernel.RegistrationService.IsEnterpriseEdition) {
				if ((ConnectionDataSource.SubscriptionType == RDMOSubscriptionType.Enterprise) || (ConnectionDataSource.SubscriptionType == RDMOSubscriptionType.Pro)) {
					var result = Kernel.UIService.ShowFeatureNotSupported (string.Format (MsgResources.EnterpriseAndProRDMODatabasesAreOnlySupportedInTheXEdition, Kernel.RegistrationService.EnterpriseLabel));

					return false;
				}
			}

			if (this.IsClearOfflineCache ()) {
				OfflineManager.ClearCache (this.DataSource, null);
			}
			return true;
		}

		/// <summary>
		/// Compares the current model with the values captured in AwakeFromNib. String != is an
		/// ordinal, case-sensitive comparison, so changing only the letter case of the server
		/// counts as a change. For example, with caching on and the user name changed, this returns
		/// true.
		/// </summary>
		private bool IsClearOfflineCache ()
		{
			if (this._sessionCachingType != SessionCachingType.None || this._offlineMode != OfflineMode.None) {
				if (this._server != this.ConnectionDataSource.Server) {
					return true;
				}
				if (this._userName != this.ConnectionDataSource.UserName) {
					return true;
				}
				if (this._dataSourceName != this.ConnectionDataSource.DataSourceName) {
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
