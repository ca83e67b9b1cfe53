/*
 * Edits an RDP gateway VPN by placing two child editors in tabs: a gateway editor for the
 * connection settings and the shared advanced VPN editor. LoadView creates both children and binds
 * each of them to this controller's connection model, so their edits land on the same connection.
 * OK validation, saving and reset are passed on to the children, which means LoadView must have
 * run before any of them is called.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(RDPGatewayVPNTypeDescriptor))]
    public class RDPGatewayVPNSettingsViewController : VPNSettingsViewController
    {
        /// <summary>
        /// Set in LoadView; before that it is null, and SettingsView returns null as well.
        /// </summary>
        private GatewayConnectionSettingsViewController controller;
        private AdvancedVPNSettingsViewController advancedVPNSettingsViewController;

        /// <summary>
        /// Null until LoadView has created the child controllers.
        /// </summary>
        public override NSView AdvancedView => advancedVPNSettingsViewController?.View;

        public override NSView SettingsView => controller?.View;
        
        public RDPGatewayVPNSettingsViewController (ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base (engine, descriptor)
        {            
        }

        /// <summary>
        /// The nib-based, native-handle and coder constructors only pass their arguments to the
        /// base class; the child editors are still created in LoadView.
        /// </summary>
        public RDPGatewayVPNSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(engine, descriptor, nibName, bundle)
        {
        }

        public RDPGatewayVPNSettingsViewController(NativeHandle handle) : base(handle)
        {
        }

        public RDPGatewayVPNSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public override void LoadView()
        {
            base.LoadView();
            // The gateway editor gets its own gateway descriptor instead of this controller's VPN
            // descriptor, so it shows the gateway connection fields.
            controller =
                new GatewayConnectionSettingsViewController(Engine, new GatewayConnectionTypeDescriptor());
            // The gateway editor shares this controller's connection model through binding, so its
            // edits land on the same connection.
            controller.Bind("connectionModel", this, "connectionModel", ObjectHelper.NSDictionaryEmpty);

            advancedVPNSettingsViewController =
                new AdvancedVPNSettingsViewController(Engine, this.ConnectionTypeDescriptor);
            // Unlike the gateway editor, the advanced editor receives this controller's VPN
            // descriptor.
            advancedVPNSettingsViewController.Bind("connectionModel", this, "connectionModel", ObjectHelper.NSDictionaryEmpty);

            // Initial size only; the tab view resizes with the container through its autoresizing
            // mask.
            View.Frame = new CGRect(0, 0, 300, 200);
            NSTabView tabControl = new NSTabView();
            tabControl.Frame = View.Frame;
            tabControl.AutoresizingMask = NSViewResizingMask.WidthSizable |
                                          NSViewResizingMask.HeightSizable;
            View.AddSubview(tabControl);

            // The settings tab is added first and the advanced tab second, so the settings tab
            // opens first.
            tabControl.Add(new NSTabViewItem()
            {
                Label = UIResources.lblSettings,
                View = controller.View
            });

            tabControl.Add(new NSTabViewItem()
            {
                Label = UIResources.lblAdvanced,
                View = advancedVPNSettingsViewController.View,
            });
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // The base check runs first; the gateway editor's own validation then decides.
            return controller.OnBeforeOKClick();
        }

        public override void SaveConnectionFromControls(Connection connection)
        {
            // The gateway editor saves the connection as the Gateway type, then the advanced
            // settings are applied.
            controller.SaveConnectionFromControls(connection, ConnectionType.Gateway, string.Empty);
            // The advanced settings are applied after the gateway save, on the same connection
            // object.
            advancedVPNSettingsViewController.SaveConnectionFromControls(connection);
        }

        public override void SetToDefault()
        {
            // Only the gateway editor is reset; the advanced settings keep their current values.
            controller.SetToDefault();
        }
    }
}
