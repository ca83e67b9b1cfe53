/*
 * Hosts the embedded dashboard: a fixed-height connection header on top and, below it, a details
 * area that shows one dashboard controller at a time, chosen from the selected connection's type.
 * LoadView builds the header, the details container and the list of child controllers, then calls
 * Enable, which starts observing this controller and binds it and the header. Selection changes
 * arrive through that observer, through SetControlStates and through the source's after-load
 * event, and each ends in RefreshForSelectionChanged, which picks a controller, rebinds it and
 * swaps its view in. Terminate disables at most once, and Release also unsubscribes from the
 * source and disposes the observer.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
	public class EmbeddedDashboardViewController : BaseEmbeddedViewController
	{
		/// <summary>
		/// Also passed to the header and group controllers; its after-load subscription is removed
		/// in Release.
		/// </summary>
		private readonly IConnectionSourceMac connectionSource;

		private ConnectionHeaderViewController connectionHeaderViewController;

		/// <summary>
		/// Created in LoadView rather than here because it needs the connection source.
		/// </summary>
		private DashboardGroupViewController dashboardGroupViewController;
		private DashboardRootViewController dashboardRootViewController = new DashboardRootViewController();

		private DashboardCredentialViewController dashboardCredentialViewController = new DashboardCredentialViewController();
		private DashboardDataEntryViewController dashboardDataEntryViewController = new DashboardDataEntryViewController();
		private DashboardDocumentViewController dashboardDocumentViewController = new DashboardDocumentViewController();
		private DashboardMacroScriptViewController dashboardMacroScriptViewController = new DashboardMacroScriptViewController();

		private DashboardConnectionViewController dashboardConnectionViewController = new DashboardConnectionViewController();
		private DashboardContactViewController dashboardContactViewController = new DashboardContactViewController();
		private DashboardSmartFolderViewController dashboardSmartFolderViewController = new DashboardSmartFolderViewController();
		private DashboardVPNViewController dashboardVpnView = new DashboardVPNViewController();

		/// <summary>
		/// Container under the header that holds exactly one child view at a time.
		/// </summary>
		private Client.Controls.RDMBaseView detailsRdmBaseView;
		/// <summary>
		/// The details controller currently bound to this controller; stays null until the first
		/// switch, since the root view is pushed in LoadView without being bound.
		/// </summary>
		private ConnectionModelViewController detailsViewController;

		/// <summary>
		/// Height in points given to the header by a constraint in LoadView.
		/// </summary>
		private float headerTopHeight = 66;
		/// <summary>
		/// Makes Terminate call Disable only once.
		/// </summary>
		private bool isDisabled;

		/// <summary>
		/// Controllers whose views are loaded in LoadView and whose options are saved in
		/// SaveOptions.
		/// </summary>
		private List<ConnectionModelViewController> viewControllers = new List<ConnectionModelViewController>();

		/// <summary>
		/// Holds the registration made in Enable; cleared in Disable and disposed in Release.
		/// </summary>
		private readonly ObservingHandler observingHandler = new ObservingHandler();

		/// <summary>
		/// Key under which ConnectionModel is exported for key-value observing and bindings.
		/// </summary>
		private const string propConnectionModel = "connectionModel";

		public EmbeddedDashboardViewController(IConnectionSourceMac source)
		{
			this.connectionSource = source;
			connectionSource.OnAfterLoadConnections += ConnectionSource_OnAfterLoadConnections;
		}

		#region Properties

		public DashboardRootViewController DashboardRootView
		{
			get { return this.dashboardRootViewController; }
		}

		public override bool CanClose
		{
			get { return false; }
		}

		[Export(propConnectionModel)]
		public ConnectionModel ConnectionModel { get; set; }

		public bool IsGroupVisible
		{
			get { return connectionSource.IsGroupSelected; }
		}

		/// <summary>
		/// A null model is treated as the root of the tree being selected.
		/// </summary>
		public bool IsRootSelected
		{
			get { return this.ConnectionModel == null; }
		}

        public override string Text
        {
            get
            {
                return UIResources.FreEmbeddedHome_Text;
            }
        }

        /// <summary>
        /// Uses the definition service's session test but excludes VPN entries, so those reach the
        /// VPN controller instead.
        /// </summary>
        private bool IsSession
        {
            get
            {
                return (ConnectionModel != null && ConnectionModel.Connection != null && Kernel.ConnectionDefinitionService.IsSessionType(this.ConnectionModel.Connection, false) && !this.IsSessionVPN);
            }
        }

		/// <summary>
		/// This and each of the type checks below are false when there is no model or no
		/// connection, so they can be evaluated while the root is selected.
		/// </summary>
		private bool IsSessionCredential
		{
			get
			{
				return (ConnectionModel != null && ConnectionModel.Connection != null
						 && ConnectionModel.Connection.ConnectionType == ConnectionType.CredentialEntry);
			}
		}

        private bool IsDataEntry
        {
            get
            {
                return (ConnectionModel != null && ConnectionModel.Connection != null
                         && ConnectionModel.Connection.ConnectionType == ConnectionType.DataEntry);
            }
        }

        private bool IsDocument
        {
            get
            {
                return (ConnectionModel != null && ConnectionModel.Connection != null
                         && ConnectionModel.Connection.ConnectionType == ConnectionType.Document);
            }
        }

		private bool IsDataReport
		{
			get
			{
				return (ConnectionModel != null && ConnectionModel.Connection != null
						 && ConnectionModel.Connection.ConnectionType == ConnectionType.DataReport);
			}
		}

		private bool IsSessionMacroScript
		{
			get
			{
				return (ConnectionModel != null && ConnectionModel.Connection != null
						 && ConnectionModel.Connection.ConnectionType == ConnectionType.MacroScript);
			}
		}

		private bool IsInventoryReport
		{
			get
			{
				return (ConnectionModel != null && ConnectionModel.Connection != null
						 && ConnectionModel.Connection.ConnectionType == ConnectionType.InventoryReport);
			}
		}

		private bool IsSessionContact
		{
			get
			{
				return (ConnectionModel != null && ConnectionModel.Connection != null
						 && ConnectionModel.Connection.ConnectionType == ConnectionType.Contact);
			}
		}

        private bool IsSessionWebBrowser
        {
            get
            {
                return (ConnectionModel != null && ConnectionModel.Connection != null
                         && ConnectionModel.Connection.ConnectionType == ConnectionType.WebBrowser);
            }
        }

        private bool IsSessionVPN
        {
            get
            {
                return (ConnectionModel != null && ConnectionModel.Connection != null
                         && ConnectionModel.Connection.ConnectionType == ConnectionType.VPN);
            }
        }


        #endregion

        #region Methods

		public void Disable()
		{
			// Unbinds in the reverse order of Enable: header first, then this controller, then
			// drops the connection model observer.
			this.connectionHeaderViewController?.Unbind(ObjectHelper.Frame);
			Unbind(ObjectHelper.Frame);

			this.observingHandler.Clear();
		}

		public void Enable()
		{
			// Connection model changes refresh the details view, but not while the source is loading, to
			// avoid switching views on partial data.
			this.observingHandler.StartObserving(this, ObjectHelper.Frame, NSKeyValueObservingOptions.New, (keyPath, ofObject, change) =>
			{
				if (!this.connectionSource.Loading)
				{
					RefreshForSelectionChanged();
				}
			});

			Bind(ObjectHelper.Frame, (NSObject)this.connectionSource, ObjectHelper.IsConnected, ObjectHelper.NSDictionaryEmpty);
			// Not null-guarded, so Enable must run after LoadView has created the header
			// controller.
			this.connectionHeaderViewController.Bind(ObjectHelper.Frame, this, ObjectHelper.Frame, ObjectHelper.NSDictionaryEmpty);

		}

		public void LoadConnectionDetails(Connection connection)
		{
			bool isRootSelected = this.IsRootSelected;
		}


		public void LoadConnectionInControls(Connection connection)
		{
		}

		/// <summary>
		/// Reloads from the group controller, which exists only after LoadView.
		/// </summary>
		public void LoadGroupInControls(string group, Connection groupConnection, Connection[] connections)
		{
            this.dashboardGroupViewController.ReloadConnections();
        }

		/// <summary>
		/// Only the connection dashboard receives the session tools.
		/// </summary>
		public override void LoadSessionTools()
		{
            if (this.dashboardConnectionViewController != null)
            {
                this.dashboardConnectionViewController.LoadSessionTools();
            }
        }

		public override void LoadView()
		{
			// Created first because the controller list built next includes it.
			this.dashboardGroupViewController = new DashboardGroupViewController(this.connectionSource);

			// Order only matters for SaveOptions. The smart folder controller is not in this list,
			// so its view loads only when first shown; SaveOptions saves it once it has.
			this.viewControllers.AddRange(new ConnectionModelViewController[] {
				dashboardRootViewController,
				dashboardCredentialViewController,
				dashboardGroupViewController,
				dashboardContactViewController,
				dashboardConnectionViewController,
				dashboardMacroScriptViewController,
				dashboardDataEntryViewController,
				dashboardDocumentViewController,
				dashboardVpnView
			});

			// create the base view

			var view = new Client.BaseView(ObjectHelper.NSZeroRect);

			// connectionsHeader management

			this.connectionHeaderViewController = new ConnectionHeaderViewController(this.connectionSource);
			// The header is placed by the constraints added at the end of this method.
			this.connectionHeaderViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;

			view.AddSubview(this.connectionHeaderViewController.View);

			this.detailsRdmBaseView = new RDMBaseView();
			this.detailsRdmBaseView.BackgroundColour = ColorConstants.DefaultBackground;
			this.detailsRdmBaseView.TranslatesAutoresizingMaskIntoConstraints = false;

			// Reading each controller's View loads it here, so every listed view exists before the
			// first switch.
			foreach (var controller in this.viewControllers)
			{
				controller.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			}

            // Runs after the header exists and before the root view is shown, so later selection
            // changes are observed.
            Enable();

			// The root dashboard is shown until the first selection change replaces it.
			this.detailsRdmBaseView.PushChildView(this.dashboardRootViewController.View, RDMChildViewAnimationEffect.None, null);

			view.AddSubview(this.detailsRdmBaseView);

			this.connectionHeaderViewController.View.AddConstraint(NSLayoutConstraint.Create(this.connectionHeaderViewController.View, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, this.headerTopHeight));

			// Header pinned to the top, left and right; the details area fills from the header's
			// bottom to the bottom of the view.
			view.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(this.connectionHeaderViewController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1, 0 ),
				NSLayoutConstraint.Create(this.connectionHeaderViewController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view, NSLayoutAttribute.Top, 1, 0 ),
				NSLayoutConstraint.Create(this.connectionHeaderViewController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, view, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(this.detailsRdmBaseView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1, 0 ),
				NSLayoutConstraint.Create(this.detailsRdmBaseView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.connectionHeaderViewController.View, NSLayoutAttribute.Bottom, 1, 0 ),
				NSLayoutConstraint.Create(this.detailsRdmBaseView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, view, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(this.detailsRdmBaseView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
			});

			View = view;
		}

		/// <summary>
		/// Any recognised item type loads that connection; everything else, including a null model,
		/// loads the source's current group.
		/// </summary>
		public void RefreshConnectionInControls()
		{
			if (this.IsSession || this.IsDataEntry || this.IsSessionCredential || this.IsDocument || this.IsSessionMacroScript
				|| this.IsSessionVPN || this.IsSessionContact || this.IsInventoryReport || this.IsDataReport || this.IsSessionWebBrowser)
			{
				LoadConnectionInControls(this.ConnectionModel.Connection);
				return;
			}

			LoadGroupInControls(this.connectionSource.CurrentGroup, this.connectionSource.CurrentGroupConnection, this.connectionSource.CurrentConnections);
		}

		public override void SaveOptions()
		{
			foreach (var controller in this.viewControllers)
			{
				controller.SaveOptions();
			}

			// The smart folder controller is outside the list, so it is saved only after its view
			// has been loaded.
			if (this.dashboardSmartFolderViewController.ViewLoaded)
			{
				this.dashboardSmartFolderViewController.SaveOptions();
			}
		}

		public override void SetControlStates(Connection currentConnection)
		{
			base.SetControlStates(currentConnection);

			// Skipped while the source is loading; the after-load event refreshes once loading
			// ends.
			if (!this.connectionSource.Loading)
			{
				RefreshForSelectionChanged();
			}
		}

		/// <summary>
		/// Disables once even when called again directly or through Release.
		/// </summary>
		public override void Terminate()
		{
			if (!this.isDisabled)
			{
				Disable();
				this.isDisabled = true;
			}

            base.Terminate();
		}

		public override bool Release()
		{
			// If the base refuses to release, nothing is torn down and the subscription stays.
			if (!base.Release())
				return false;

			Terminate();

			connectionSource.OnAfterLoadConnections -= ConnectionSource_OnAfterLoadConnections;

			this.observingHandler.Dispose();
			return true;
		}

		private void ConnectionSource_OnAfterLoadConnections(object sender, EventArgs e)
		{
            RefreshForSelectionChanged();
		}

		private void ConnectionSource_OnSelectedRowChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Checks run in order and each later match overwrites an earlier one, so the priority is
		/// VPN, then web browser, then root, then group, then the item types. Example: a group is
		/// visible and the model is a document, so the group controller wins. Data and inventory
		/// reports have no check here, so unless a group is visible they leave the current view
		/// unchanged.
		/// </summary>
		private void RefreshForSelectionChanged()
		{
			ConnectionModelViewController selectedController = null;

			if (this.IsSession)
			{
				if (!this.IsRootSelected)
				{
					selectedController = this.dashboardConnectionViewController;
				}
			}

			if (this.IsDataEntry)
			{
				if (!this.IsRootSelected)
				{
					selectedController = this.dashboardDataEntryViewController;
				}
			}

			if (this.IsDocument)
			{
				if (!this.IsRootSelected)
				{
					selectedController = this.dashboardDocumentViewController;
				}
			}

			if (this.IsSessionCredential)
			{
				if (!this.IsRootSelected)
				{
					selectedController = this.dashboardCredentialViewController;
				}
			}

			if (this.IsSessionContact)
			{
				if (!this.IsRootSelected)
				{
					selectedController = this.dashboardContactViewController;
				}
			}

			if (this.IsSessionMacroScript)
			{
				if (!this.IsRootSelected)
				{
					selectedController = this.dashboardMacroScriptViewController;
				}
			}

			// A visible group overrides any item type chosen above.
			if (this.IsGroupVisible)
			{
				selectedController = this.dashboardGroupViewController;
			}

			// The root page is reloaded on every refresh while the root is selected, even when its
			// view is already shown.
			if (this.IsRootSelected)
			{
				this.dashboardRootViewController.LoadHtml(true);
				selectedController = this.dashboardRootViewController;
			}
			
			// Web browser entries go to the smart folder controller, whose view loads on first use
			// here.
			if (this.IsSessionWebBrowser)
			{
				selectedController = this.dashboardSmartFolderViewController;
			}

            if (this.IsSessionVPN)
            {
                selectedController = this.dashboardVpnView;
            }

            // Nothing happens before LoadView has created the container or when no controller
            // matched.
            if (this.detailsRdmBaseView != null && selectedController != null)
			{
				// Same view already shown: no rebinding and no swap.
				if (this.detailsRdmBaseView.ChildView != selectedController.View)
				{
					if (this.detailsViewController != null)
					{
						// The previous controller is unbound before the new one is bound, so only
						// one details controller follows this connection model.
						this.detailsViewController.Unbind(ObjectHelper.Frame);
					}

					selectedController.Bind(ObjectHelper.Frame, this, ObjectHelper.Frame, ObjectHelper.NSDictionaryEmpty);
					this.detailsViewController = selectedController;
					selectedController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

					// The new view is pushed only in the pop completion, so it is added after the
					// old one is removed.
					this.detailsRdmBaseView.PopChildView(RDMChildViewAnimationEffect.None, () => this.detailsRdmBaseView.PushChildView(selectedController.View, RDMChildViewAnimationEffect.None, null));
				}
			}
		}

		#endregion

	}
}
