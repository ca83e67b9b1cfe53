/*
 * Provides the RDP-specific override settings tab, tied to RDPConnectionTypeDescriptor through the
 * attribute on the controller. The controller keeps EnableCustomScreenSize in step with the
 * model's ScreenSizeValue through key-value observing, which starts in AwakeFromNib and ends in
 * Release, so the two calls must be paired. Button actions open sheet dialogs for the redirected
 * folder list and the gateway credentials, both working on the shared ConnectionOverrideModel.
 * When OK is pressed, UsesHardDrives is derived from the redirect flags, then the base check runs,
 * and the model is committed only if that check passes.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using System.Windows.Forms;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopOverrideTabView")]
    public class RemoteDesktopOverrideTabView : BaseView
    {
        public RemoteDesktopOverrideTabView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public RemoteDesktopOverrideTabView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    /// <summary>
    /// The attribute links this controller to the RDP type descriptor, so it is the override tab
    /// used for that connection type.
    /// </summary>
    [OverrideSettingsViewForTypeDescriptor(typeof(RDPConnectionTypeDescriptor))]
    [Register("RemoteDesktopOverrideTabViewController")]
    public class RemoteDesktopOverrideTabViewController : BaseOverrideController
    {
        #region Members

        /// <summary>
        /// Backing field for the exported key; change it through the property so that observers and
        /// bindings are notified.
        /// </summary>
        private bool enableCustomScreenSize;

        #endregion


        #region Constructors

        // Called when created from unmanaged code
        public RemoteDesktopOverrideTabViewController(IntPtr handle) : base(handle) { }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RemoteDesktopOverrideTabViewController(NSCoder coder) : base(coder) { }

        // Call to load from the XIB/NIB file
        public RemoteDesktopOverrideTabViewController() : base("RemoteDesktopOverrideTabViewController") { }

        #endregion

        #region Properties


        [Export("enableCustomScreenSize")]
        public bool EnableCustomScreenSize
        {
            get => enableCustomScreenSize;
            set
            {
                // The Will/DidChange pair around the assignment raises the KVO notifications for
                // the key "enableCustomScreenSize", and the string must match the Export name
                // exactly.
                WillChangeValue("enableCustomScreenSize");
                enableCustomScreenSize = value;
                DidChangeValue("enableCustomScreenSize");
            }
        }

        

        public new RemoteDesktopOverrideTabView View
        {
            get
            {
                return (RemoteDesktopOverrideTabView)base.View;
            }
        }
        #endregion
        #region Overrides


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Sets the flag once from the current value, because the observer registered next only
            // reports later changes; it is true only when the value equals ScreenSize.Custom.
            EnableCustomScreenSize = ConnectionOverrideModel.ScreenSizeValue.Value == (int)Daldevel.Hub.Interoperability.Common.ScreenSize.Custom;

            // Registers this controller as an observer of the model's ScreenSizeValue; Release
            // removes it again with the same key path.
            ConnectionOverrideModel.AddObserver(this, "ScreenSizeValue", Foundation.NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// Handles only ScreenSizeValue changes from ConnectionOverrideModel and returns early for
        /// them; any other notification is passed on to the base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            if (observedObject == ConnectionOverrideModel)
            {
                if ((string)keyPath == "ScreenSizeValue")
                {
                    // Recomputes the flag the same way as AwakeFromNib; for example, switching the
                    // screen size to Custom sets it to true, and any other value sets it to false.
                    EnableCustomScreenSize = ConnectionOverrideModel.ScreenSizeValue.Value == (int)Daldevel.Hub.Interoperability.Common.ScreenSize.Custom;
                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        #endregion

        #region Events

        [Action("butConfigureClick:")]
        private void butConfigureClick(NSObject sender)
        {
            var dialog = new SelectRDPDrivesViewController();
            // The drives dialog starts from the model's current list, and the model's property is
            // reassigned only when the sheet returns OK.
            dialog.Folders = ConnectionOverrideModel.RedirectedDrivesMac;
            var res = DialogHelper.RunSheetForController(dialog);
            if (res == DialogResult.OK)
            {
                ConnectionOverrideModel.RedirectedDrivesMac = dialog.Folders;
            }
        }


        [Action("butCredentialsClick:")]
        private void butCredentialsClick(NSObject sender)
        {
            // The gateway dialog receives the same model instance, so any edits it makes land on
            // that model, and the sheet's result is ignored here.
            DialogHelper.RunSheetForController(new RDPGatewayOverrideViewController() { ConnectionOverrideModel = ConnectionOverrideModel });
        } 


		#endregion

		#region BaseOverrideController

		public override bool OnBeforeOKClick()
        {
            // Hard-drive use is true if the root or home folder is redirected, or if drive
            // redirection is on and at least one folder is listed. For example, RedirectDrivesMac
            // true with an empty list and both other flags false gives false.
            ConnectionOverrideModel.UsesHardDrives = (ConnectionOverrideModel.RedirectRootMac || ConnectionOverrideModel.RedirectHomeMac || 
                (ConnectionOverrideModel.RedirectDrivesMac && ConnectionOverrideModel.RedirectedDrivesMac.Count > 0));

            // UsesHardDrives has already been written before this check, so it keeps its new value
            // even when the base refuses the OK and false is returned.
            if (!base.OnBeforeOKClick())
                return false;

            // The commit runs only after the base validation has succeeded.
            ConnectionOverrideModel.CommitChanges();
            return true;
        }

        public override bool Release()
        {
            if (!base.Release())
                return false;

            // Removes the observer added in AwakeFromNib, but only once the base release has
            // succeeded; if the base returns false, the observer stays registered.
            ConnectionOverrideModel.RemoveObserver(this, "ScreenSizeValue", IntPtr.Zero);

            return true;
        }

        #endregion

        #region Designer

        private void ReleaseDesignerOutlets()
        {
        }

        #endregion

    }
}
