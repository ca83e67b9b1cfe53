/*
 * Builds the batch edit dialog for an array of connections, using the first connection's type and
 * subtype throughout. On nib load it creates a settings controller for each matching type
 * descriptor, fills it from the first connection in batch mode and shows it in the settings box.
 * On OK, every registered controller writes its control values into each connection in turn,
 * stopping at the first failure. AwakeFromNib and the type properties index Connections[0], so the
 * connections must be supplied through the constructor before the nib wakes.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditViewController")]
    public class BatchEditViewController : BaseViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public BatchEditViewController(IntPtr handle)
            : base(handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public BatchEditViewController(NSCoder coder)
            : base(coder)
        {
        }
        // Call to load from the XIB/NIB file
        public BatchEditViewController(Connection[] connections)
            : base("BatchEditView", NSBundle.MainBundle)
        {
            // With a null or empty array, neither the header image nor Connections is set, and the
            // constructor ends here.
            if (connections.IsNullOrEmpty())
            {
                return;
            }

            // The header image is the default large image for the first connection's type and
            // subtype.
            HeaderImage = Kernel.ImageService.GetDefaultLargeImage(connections[0].ConnectionType, connections[0].ConnectionSubType).ToNSImage();
            Connections = connections;
        }
#endregion

        #region Outlets

        [Outlet]
        private NSBox gbSettings { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (gbSettings != null)
            {
                gbSettings.Dispose();
                gbSettings = null;
            }
        }

        #endregion

        #region owned variables/properties
        private Connection[] _connections;

        private Connection[] Connections
        {
            get => _connections;
            set => _connections = value;
        }

        #endregion

        ConnectionType ConnectionType => Connections[0].ConnectionType;

        /// <summary>
        /// Returns the first added controller whose descriptor matches the first connection's type
        /// and subtype, or null when none matches.
        /// </summary>
        BaseSettingsViewController SettingsViewController
        {
            get
            {
                foreach (var vc in _viewControllers)
                {
                    if (vc.ConnectionTypeDescriptor.IsOfType(ConnectionType, ConnectionSubType))
                    {
                        return vc;
                    }
                }
                return null;
            }
        }

        #region Properties
        #region HeaderImage
        private NSImage _headerImage;
        [Export("headerImage")]
        private NSImage HeaderImage
        {
            get => _headerImage;
            set => _headerImage = value;
        }
        #endregion
        #endregion

        string ConnectionSubType => Connections[0].ConnectionSubType;

        private readonly List<BaseSettingsViewController> _viewControllers = new List<BaseSettingsViewController>();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmBatchEdit_WizardTitle;
            headerView.Image = Managers.ImageResources.RibbonEditBatchLarge;
            View.TouchConnection = Connections[0];

            var descriptors = Kernel.ConnectionTypeService.Descriptors;
            // Because the order is reversed, the first matching descriptor in the service's order
            // is added last, so its view is the one left in gbSettings.
            Array.Reverse(descriptors);

            foreach (var descriptor in descriptors)
            {
                if (descriptor.ConnectionType == Connections[0].ConnectionType)
                {
                    // For Generic connections the subtype must also match; for every other type,
                    // each descriptor of that type is accepted.
                    if (descriptor.ConnectionType == ConnectionType.Generic)
                    {
                        if (descriptor.SubType != Connections[0].ConnectionSubType)
                        {
                            continue;
                        }
                    }

                    var viewController = ViewControllerFactories.SettingsView.CreateController(descriptor);

                    AddViewController(viewController);
                }
            }
        }

        #region events

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Save runs only when the base check passes, and its result is returned as is.
            return Save();
        }

        #endregion

        #region methods

        private void AddViewController(BaseSettingsViewController controller)
        {
            if (controller == null)
                return;

            // The controller is switched to batch mode and its controls are filled from the first
            // connection only.
            controller.ConnectionEditMode = ConnectionEditMode.Batch;
            controller.LoadConnectionInControls(Connections[0]);
            // Each added controller replaces the box content, so only the last one added is
            // visible, and the preferred size follows it: a 400x300 settings view gives 400x415.
            gbSettings.ContentView = controller.View;
            View.PreferredSize = new CGSize(controller.View.Frame.Width, controller.View.Frame.Height + 115);
            _viewControllers.Add(controller);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Connections are saved in array order. On the first failure the loop stops, so
        /// connections before it keep their new values and later ones are untouched.
        /// </summary>
        private bool Save()
        {
            foreach (var con in Connections)
            {
                if (!SaveConnection(con))
                {
                    return false;
                }
            }
            return true;
        }

        private bool SaveConnection(Connection connection)
        {
            foreach (var viewController in _viewControllers)
            {
                // Each controller writes into the connection using that connection's own type and
                // subtype, not the first connection's.
                if (!viewController.SaveConnectionFromControls(connection, connection.ConnectionType, connection.ConnectionSubType))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        public new BatchEditView View => (BatchEditView)base.View;
    }
}
