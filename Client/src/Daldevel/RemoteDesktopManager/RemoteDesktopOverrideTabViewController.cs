/*
 * Provides the RDP-specific panel of the connection override settings, tied to
 * RDPConnectionTypeDescriptor through its attribute. The panel works on the shared
 * ConnectionOverrideModel in three ways. It keeps a KVO-observable EnableCustomScreenSize flag in
 * sync with the model's screen size. It opens sheets that edit the Mac drive list and the gateway
 * credentials. On OK, it derives UsesHardDrives and then commits. The observer registered in
 * AwakeFromNib is removed in Release, so those two calls must come in pairs.
 */
using System;
using System.Windows.Forms;

using AppKit;

using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopOverrideTabView")]
    public class RemoteDesktopOverrideTabView : BaseView
    {
        public RemoteDesktopOverrideTabView(IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public RemoteDesktopOverrideTabView(NSCoder coder)
            : base(coder)
        {
        }
    }
    
    [OverrideSettingsViewForTypeDescriptorAttribute(typeof(RDPConnectionTypeDescriptor))]
    [Register("RemoteDesktopOverrideTabViewController")]
    public class RemoteDesktopOverrideTabViewController : BaseOverrideController
    {
        #region Properties
        bool _enableCustomScreenSize;
        /// <summary>
        /// Brackets each assignment with Will/DidChangeValue so that anything bound to this flag
        /// sees the new value.
        /// </summary>
        [Export("enableCustomScreenSize")]
        public bool EnableCustomScreenSize
        {
            get { return _enableCustomScreenSize; }
            set
            {
                WillChangeValue(nameof(EnableCustomScreenSize));
                _enableCustomScreenSize = value;
                DidChangeValue(nameof(EnableCustomScreenSize));
            }
        }

        public new RemoteDesktopOverrideTabView View
        {
            get { return (RemoteDesktopOverrideTabView)base.View; }
        }

        #endregion

        #region Constructors

        public RemoteDesktopOverrideTabViewController(IntPtr handle)
        : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopOverrideTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public RemoteDesktopOverrideTabViewController()
            : base("RemoteDesktopOverrideTabView") { }

        #endregion

        #region Outlets actions

        [Action("butConfigureClick:")]
        private void butConfigureClick(NSObject sender)
        {
            // The dialog starts from the model's current folder list, and the model is updated
            // only when the sheet returns OK, so Cancel leaves the model untouched.
            var controller = new SelectRDPDrivesViewController();
            controller.Folders = ConnectionOverrideModel.RedirectedDrivesMac;

            var result = DialogHelper.RunSheetForController(controller);

            if (result == DialogResult.OK)
            {
                ConnectionOverrideModel.RedirectedDrivesMac = controller.Folders;
            }
        }

        [Action("butCredentialsClick:")]
        private void butCredentialsClick(NSObject sender)
        {
            // The sheet receives this same model instance, so edits made through its bindings land
            // directly on ConnectionOverrideModel.
            var controller = new RDPGatewayOverrideViewController() { ConnectionOverrideModel = ConnectionOverrideModel };
            var result = DialogHelper.RunSheetForController(controller);
        }

        #endregion

        #region Events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The flag is true only when ScreenSizeValue.Value equals 21. It is set once here for
            // the initial state, and ObserveValue then keeps it current.
            EnableCustomScreenSize = ConnectionOverrideModel.ScreenSizeValue.Value == 21;

            // Registers for ScreenSize changes. Release must remove this observer.
            ConnectionOverrideModel.AddObserver(this, nameof(ConnectionOverrideModel.ScreenSize).ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            // Only ScreenSize changes coming from this model are handled here. Every other
            // notification is passed on to the base class.
            if (observedObject == ConnectionOverrideModel)
            {
                if (keyPath == nameof(ConnectionOverrideModel.ScreenSize))
                {
                    EnableCustomScreenSize = ConnectionOverrideModel.ScreenSizeValue.Value == 21;
                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // Drives count as used when the root or home folder is redirected, or when drive
            // redirection is on and the list holds at least one folder. With RedirectDrivesMac
            // true, an empty list and the other two false, the result is false. The value is set
            // before base validation runs.
            ConnectionOverrideModel.UsesHardDrives = ConnectionOverrideModel.RedirectRootMac || 
                                                     ConnectionOverrideModel.RedirectHomeMac ||
                                                     (ConnectionOverrideModel.RedirectDrivesMac ? ConnectionOverrideModel.RedirectedDrivesMac.Count > 0 : false);

            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The model is committed only after base validation succeeds.
            ConnectionOverrideModel.CommitChanges();

            return true;
        }

        public override bool Release()
        {
            // If the base class refuses to release, the method returns early and the ScreenSize
            // observer stays registered.
            if (!base.Release()) { return false; }

            ConnectionOverrideModel.RemoveObserver(this, nameof(ConnectionOverrideModel.ScreenSize), IntPtr.Zero);

            return true;
        }

        #endregion
    }   
}
