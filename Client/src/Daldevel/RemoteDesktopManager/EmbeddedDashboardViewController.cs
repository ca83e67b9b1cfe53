/*
 * Shows a fixed-height header above a container view, and fills the container with the dashboard
 * view that matches the selected connection model. ConnectionModel is bound through key-value
 * coding to the connection source's CurrentModel, and an observer on that key calls SwitchView.
 * The source's after-load event and SetControlStates also call SwitchView. SwitchView picks a
 * child controller from the selected item's type, moves the connectionModel binding onto it and
 * swaps its view into the container. Enable and Disable attach and detach the bindings and the
 * observer, and Release also unsubscribes from the source.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreFoundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedDashboardViewController : BaseEmbeddedViewController
    {
        #region Variables

        /// <summary>
        /// Key-value key shared by the Export attribute, the observer and every Bind and Unbind
        /// call, so renaming it means all of these change together.
        /// </summary>
        private const string ConnectionModelKey = "connectionModel";

        /// <summary>
        /// Header height in points; LoadView pins the header to it, and the container takes
        /// whatever height is left below.
        /// </summary>
        private readonly float headerHeight = 66;
        private readonly DashboardConnectionViewController dashboardConnectionViewController = new DashboardConnectionViewController();
        private readonly DashboardContactViewController dashboardContactViewController = new DashboardContactViewController();
        private readonly DashboardCredentialViewController dashboardCredentialViewController = new DashboardCredentialViewController();
        private readonly DashboardDataEntryViewController dashboardDataEntryViewController = new DashboardDataEntryViewController();
        private readonly DashboardDocumentViewController dashboardDocumentViewController = new DashboardDocumentViewController();
        private readonly DashboardMacroScriptViewController dashboardMacroScriptViewController = new DashboardMacroScriptViewController();
        /// <summary>
        /// Shown first by LoadView, and chosen by SwitchView whenever ConnectionModel is null.
        /// </summary>
        private readonly DashboardRootViewController dashboardRootViewController = new DashboardRootViewController();
        private readonly DashboardSmartFolderViewController dashboardSmartFolderViewController = new DashboardSmartFolderViewController();
        /// <summary>
        /// Only the controllers added in LoadView are in this list, so only they get resizing masks
        /// and SaveOptions.
        /// </summary>
        private readonly List<ConnectionModelViewController> viewControllers = new List<ConnectionModelViewController>();
        private readonly DashboardVPNViewController dashboardVPNViewController = new DashboardVPNViewController();
        private readonly IConnectionSourceMac connectionSource;

        /// <summary>
        /// Created in LoadView. Enable binds it without a null check, so Enable needs LoadView to
        /// have run first.
        /// </summary>
        private ConnectionHeaderViewController headerViewController;
        /// <summary>
        /// Needs the connection source, so LoadView creates it instead of a field initializer.
        /// </summary>
        private DashboardGroupViewController groupViewController;
        private RDMBaseView containerView;
        /// <summary>
        /// The child whose connectionModel binding is live. It stays null until SwitchView first
        /// replaces the child view, so the root view pushed by LoadView is not bound through it.
        /// </summary>
        private ConnectionModelViewController currentViewController;
        /// <summary>
        /// Makes Terminate run Disable at most once, even though Release calls Terminate again.
        /// </summary>
        private bool terminated;

        private ConnectionModel connectionModel;
        /// <summary>
        /// Holds the ConnectionModel observation started in Enable; Disable clears it and Release
        /// disposes it.
        /// </summary>
        private readonly ObservingHandler observingHandler = new ObservingHandler();

        #endregion

        /// <summary>
        /// Subscribes to the source for the lifetime of this controller; Release removes the
        /// handler.
        /// </summary>
        public EmbeddedDashboardViewController(IConnectionSourceMac source)
        {
            connectionSource = source;
            connectionSource.OnAfterLoadConnections += ConnectionSource_AfterLoadConnections;
        }

        public DashboardRootViewController DashboardRootView => dashboardRootViewController;

        #region Properties
        #region ViewController

        public override bool CanClose => false;

        [Export(ConnectionModelKey)]
        public ConnectionModel ConnectionModel
        {
            get { return connectionModel; }
            set { connectionModel = value; }
	    }

        #endregion

        /// <summary>
        /// Read from the source, not from ConnectionModel, so it can be true while a connection
        /// model is also set.
        /// </summary>
        public bool IsGroupVisible => connectionSource.IsGroupSelected;

        /// <summary>
        /// Only a null model counts as root. A model whose Connection is null is not root, yet
        /// every Is…Selected type check below is false for it.
        /// </summary>
        public bool IsRootSelected => ConnectionModel == null;

        #region Tab

        public override string Text => Daldevel.RemoteDesktopManager.Properties.UIResources.FreEmbeddedHome_Text;

        #endregion
        #endregion

        #region Private Properties

        /// <summary>
        /// Any type the definition service treats as a session counts, except VPN, so SwitchView
        /// sends VPN connections to the VPN view and not the session view.
        /// </summary>
        private bool IsSessionSelected {
            get {
                return ConnectionModel?.Connection == null
                    ? false
                    : Kernel.ConnectionDefinitionService.IsSessionType(ConnectionModel.Connection, false) &&
                      !IsVPNSelected;
            }
        }

        /// <summary>
        /// Like the type checks that follow, false when the model or its Connection is null,
        /// otherwise a plain ConnectionType comparison.
        /// </summary>
        private bool IsContactSelected =>
            ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.Contact;

        private bool IsCredentialSelected =>
            ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.Credential;

        private bool IsDataEntrySelected => ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.DataEntry;

        private bool IsDocumentSelected => ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.Document;

        private bool IsInventorySelected => ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.Inventory;

        private bool IsMacroScriptSelected =>
            ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.MacroScript;

        private bool IsDashboardSelected => ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.Dashboard;

        private bool IsVPNSelected =>
            ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.VPN;

        private bool IsSmartFolderSelected =>
            ConnectionModel?.Connection == null ? false : ConnectionModel.Connection.ConnectionType == ConnectionType.SmartFolder;
        #endregion

        #region Public
        #region Methods

        /// <summary>
        /// Undoes Enable: unbinds the header, then this controller from the source, then stops
        /// observing. The null-conditional lets Disable run before LoadView has created the header.
        /// </summary>
        public void Disable()
        {
            headerViewController?.Unbind(new NSString(ConnectionModelKey));
            Unbind(new NSString(ConnectionModelKey));
            observingHandler.Clear();
        }

        /// <summary>
        /// The observer starts before the binding so that ConnectionModel values pushed through the
        /// binding reach OnConnectionModelChanged.
        /// </summary>
        public void Enable()
        {
            observingHandler.StartObserving(this, ConnectionModelKey, NSKeyValueObservingOptions.New, OnConnectionModelChanged);
            Bind(new NSString(ConnectionModelKey), (NSObject)connectionSource, "CurrentModel", ObjectHelper.NSDictionaryEmpty);
            headerViewController.Bind(new NSString(ConnectionModelKey), this, ConnectionModelKey, ObjectHelper.NSDictionaryEmpty);
        }

        public void LoadConnectionDetails(Connection connection)
        {
        }

        public void LoadConnectionInControls(Connection connection)
        {
            LoadConnectionControls();
        }

        /// <summary>
        /// Delegates to the group controller, which LoadView creates, so this must not run before
        /// LoadView.
        /// </summary>
        public void LoadGroupInControls(string group, Connection groupConnection, Connection[] connections)
        {
            ReloadGroupConnections();
        }

        public override void LoadSessionTools()
        {
            if (dashboardConnectionViewController != null)
                dashboardConnectionViewController.LoadSessionTools();
        }

        /// <summary>
        /// Builds the view tree: a header on top and a container below it that holds one child
        /// dashboard view at a time. Enable runs here, once every child controller and the
        /// container exist.
        /// </summary>
        public override void LoadView()
        {
            groupViewController = new DashboardGroupViewController(connectionSource);
            viewControllers.AddRange(new ConnectionModelViewController[] {
                dashboardRootViewController, dashboardCredentialViewController, groupViewController, dashboardContactViewController, dashboardConnectionViewController, dashboardMacroScriptViewController, dashboardDataEntryViewController,
                dashboardDocumentViewController, dashboardVPNViewController, dashboardSmartFolderViewController
            });
	        // Starts with a zero frame; its real size comes from the host and the constraints
	        // added below.
	        var baseView = new BaseView(ObjectHelper.NSZeroRect);

            headerViewController = new ConnectionHeaderViewController(connectionSource);
            headerViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;
            baseView.AddSubview(headerViewController.View);

            containerView = new RDMBaseView();
            containerView.BackgroundColour = ColorConstants.DefaultBackground;
            containerView.TranslatesAutoresizingMaskIntoConstraints = false;
            // The resizing masks let whichever child is pushed into the container follow the
            // container's size.
            foreach (var controller in viewControllers)
                controller.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            Enable();
            // The root dashboard is the first content. SwitchView replaces it only when another
            // controller's view is chosen.
            containerView.PushChildView(dashboardRootViewController.View, RDMChildViewAnimationEffect.None, null);
            baseView.AddSubview(containerView);

            headerViewController.View.AddConstraint(NSLayoutConstraint.Create(headerViewController.View, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1.0f, headerHeight));

            // Header pinned to the left, top and right; container pinned below the header and to
            // the left, right and bottom. For example, a base 600 points tall leaves the container
            // 534 points.
            baseView.AddConstraints(new [] {
                NSLayoutConstraint.Create(headerViewController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(headerViewController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Top, 1.0f, 0),
                NSLayoutConstraint.Create(headerViewController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Right, 1.0f, 0),
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, headerViewController.View, NSLayoutAttribute.Bottom, 1.0f, 0),
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Right, 1.0f, 0),
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Bottom, 1.0f, 0)
            });

            View = baseView;
        }

        /// <summary>
        /// Any recognised item type, VPN included, goes down the connection path. Otherwise the
        /// group is reloaded, for example when no model is set or the model has no Connection.
        /// </summary>
        public void RefreshConnectionInControls()
        {
            if (IsSessionSelected || IsDataEntrySelected || IsCredentialSelected || IsDocumentSelected || IsMacroScriptSelected ||
                IsVPNSelected || IsContactSelected || IsDashboardSelected || IsInventorySelected || IsSmartFolderSelected)
                LoadConnectionInControls(ConnectionModel.Connection);
            else
                LoadGroupInControls(connectionSource.CurrentGroup, connectionSource.CurrentGroupConnection, connectionSource.CurrentConnections);
        }

        public override void SaveOptions()
        {
            foreach (var controller in viewControllers)
                controller.SaveOptions();
        }

        public override void SetControlStates(Connection currentConnection)
        {
            base.SetControlStates(currentConnection);
            // We don't have to set a new ConnectionModel that can cause a switch view if loading is enabled (loading a session)
            if (!connectionSource.Loading)
                SwitchView();
        }

        /// <summary>
        /// base.Terminate runs on every call; only the Disable step is guarded by the flag.
        /// </summary>
        public override void Terminate()
        {
            if (!terminated)
            {
                Disable();
                terminated = true;
            }
            base.Terminate();
        }
		#endregion

		/// <summary>
		/// If base refuses the release, nothing is torn down. Terminate clears the observer before
		/// Dispose runs on it.
		/// </summary>
		public override bool Release()
		{
            if (!base.Release())
				return false;

            Terminate();
            connectionSource.OnAfterLoadConnections -= ConnectionSource_AfterLoadConnections;
            observingHandler.Dispose();

            return true;
	    }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Changes made while the source is loading are ignored; the after-load event then calls
        /// SwitchView once loading has finished.
        /// </summary>
        private void OnConnectionModelChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            if (connectionSource.Loading)
                return;
            SwitchView();
        }

	    #endregion

        #region Private Methods

        private void LoadConnectionControls() {}

        private void ReloadGroupConnections()
        {
            groupViewController.ReloadConnections();
        }

        /// <summary>
        /// Later checks overwrite earlier ones, so priority runs upward from the type-specific
        /// checks to group, then root, then VPN, then smart folder. For example, a selected VPN
        /// connection while the group is visible ends on the VPN controller. Dashboard and
        /// Inventory types set nothing, so the current child stays unless the group is visible.
        /// </summary>
        private void SwitchView()
        {
            ConnectionModelViewController controller = null;
            if (IsSessionSelected)
                if (!IsRootSelected)
                    controller = dashboardConnectionViewController;
            if (IsDataEntrySelected)
                if (!IsRootSelected)
                    controller = dashboardDataEntryViewController;
            if (IsDocumentSelected)
                if (!IsRootSelected)
                    controller = dashboardDocumentViewController;
            if (IsCredentialSelected)
                if (!IsRootSelected)
                    controller = dashboardCredentialViewController;
            if (IsContactSelected)
                if (!IsRootSelected)
                    controller = dashboardContactViewController;
            if (IsMacroScriptSelected)
                if (!IsRootSelected)
                    controller = dashboardMacroScriptViewController;
            if (IsGroupVisible)
                controller = groupViewController;
            if (IsRootSelected) {
                // Reloads the root HTML each time root is selected, even when the root view is
                // already showing.
                dashboardRootViewController.LoadHtml(true);
                controller = dashboardRootViewController;
            }
            if (IsVPNSelected)
                controller = dashboardVPNViewController;
            if (IsSmartFolderSelected)
                controller = dashboardSmartFolderViewController;

            // containerView is null before LoadView, and a null controller leaves the current view
            // in place.
            if (containerView != null && controller != null)
            {
                // Re-selecting the view already shown keeps the existing binding and view
                // untouched.
                if (containerView.ChildView != controller.View)
                {
                    // Unbinding the previous child before binding the new one keeps a single child
                    // following ConnectionModel.
                    if (currentViewController != null)
                        currentViewController.Unbind(new NSString(ConnectionModelKey));
                    controller.Bind(new NSString(ConnectionModelKey), this, ConnectionModelKey, ObjectHelper.NSDictionaryEmpty);
                    currentViewController = controller;
                    // The new view is pushed in the pop's completion, so it goes in only after the
                    // old child has been removed.
                    containerView.PopChildView(RDMChildViewAnimationEffect.None, () =>
                    {
                        containerView.PushChildView(controller.View, RDMChildViewAnimationEffect.None, null);
                    });
                }
            }
        }

        /// <summary>
        /// Unlike the observer and SetControlStates, this does not check Loading, so the view
        /// catches up after a load.
        /// </summary>
        private void ConnectionSource_AfterLoadConnections(object sender, EventArgs e)
        {
            SwitchView();
        }
		#endregion
	}
}
