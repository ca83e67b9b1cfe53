using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;

namespace SessionLogs
{
    [Register("RemoteDesktopOverrideTabView")]
    public sealed class OverrideTabView : SettingsViewBase
    {
        public OverrideTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OverrideTabView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [PresenterBinding(typeof(TabViewPresenter))]
    [Register("RemoteDesktopOverrideTabViewController")]
    public sealed class OverrideTabViewController : NativeViewController
    {
        private bool _enableCustomScreenSize;
        private bool _observingScalingLevel;

        public OverrideTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OverrideTabViewController(NSCoder coder) : base(coder)
        {
        }

        public OverrideTabViewController() : base("RemoteDesktopOverrideTabViewController")
        {

        }

        [Action("butConfigureClick:")]
        private void SELROVIAConfigureClick(NSObject sender)
        {
            RdpDrivesViewController viewController = new RdpDrivesViewController() { Folders = model.folders };

            if (DialogPresenter.ShowDialog(viewController) == DialogResult.OK)
            {
                model.folders = viewController.Folders;
            }
        }

        [Action("butCredentialsClick:")]
        private void CredentialTest(NSObject sender)
        {
            var result = DialogPresenter.ShowDialog(new RdpGatewayOverrideViewController()
            {
                model = model
            });
        }

        private void ReleaseDesignerOutlets()
        {
        }

        // IMPORTANT: This variables are used by the bindings mechanism. 
        // They must be cast as type compatible with your backend UI as they will be marshalled.
        // You can read and set the value of this variable. 

        [Export("enableCustomScreenSize")]
        public bool EnableCustomScreenSize
        {
            get
            {
                return this._enableCustomScreenSize;
            }

            set
            {
                this.WillChangeValue("enableCustomScreenSize");

                this._enableCustomScreenSize = value;

                this.DidChangeValue("enableCustomScreenSize");
            }
        }

        public OverrideTabView TypedView
        {
            get
            {
                return (OverrideTabView) base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            EnableCustomScreenSize = model.rdpSettings.scalingLevel == 20;
            model.AddObserver(this, (NSString)"scalingLevel", NSKeyValueObservingOptions.New, IntPtr.Zero);
            _observingScalingLevel = true;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && _observingScalingLevel)
            {
                _observingScalingLevel = false;
                model.RemoveObserver(this, "scalingLevel", IntPtr.Zero);
            }
            base.Dispose(disposing);
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            if (observedObject == model && (string)keyPath == "scalingLevel")
            {
                EnableCustomScreenSize = model.rdpSettings.scalingLevel == 20;
                return;
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool ValidateSettings()
        {
            model.needCredential = (model.useCredentials || model.useGateway || (model.redirectDrives && model.folders.Count > 0));

            if (!base.ValidateSettings()) return false;

            model.ApplyChanges();
            return true;
        }
    }
}
