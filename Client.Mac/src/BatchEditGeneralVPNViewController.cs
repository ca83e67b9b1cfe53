/*
 * Batch-edit page for VPN settings that hosts a ConnectionVPNViewController inside the gbVPN box.
 * AwakeFromNib binds the child's Connection to "connectionOverride" and its IsContext to
 * "overrideVPN", sizes the child's view to the box and installs it as the box content.
 * SaveConnectionFromControls forwards to the child, which writes the VPN control values into the
 * given connection.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditGeneralVPNViewController")]
    public class BatchEditGeneralVPNViewController : BaseBatchEditGeneralViewController
    {
        /// <summary>
        /// Backing field for OverrideVPN; only the private setter changes it, and that setter
        /// raises the notifications the child's IsContext binding observes.
        /// </summary>
        private bool insOverrideVPN;

        public BatchEditGeneralVPNViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchEditGeneralVPNViewController(NSCoder coder) : base(coder)
        {
        }

        public BatchEditGeneralVPNViewController() : base("BatchEditGeneralVPNViewController", NSBundle.MainBundle)
        {
        }

        [Outlet]
        private NSBox gbVPN
        {
            get;
            set;
        }

        void ReleaseDesignerOutlets()
        {
            if (gbVPN != null)
            {
                gbVPN.Dispose();
                gbVPN = null;
            }
        }
        
        [Export("overrideVPN")]
        public bool OverrideVPN
        {
            get
            {
                return insOverrideVPN;
            }
            private set
            {
                WillChangeValue("overrideVPN");
                insOverrideVPN = value;
                DidChangeValue("overrideVPN");
            }
        }

        public new BatchEditGeneralVPNView View
        {
            get
            {
                return (BatchEditGeneralVPNView)base.View;
            }
        }

        /// <summary>
        /// Created once with this controller, so it already exists when AwakeFromNib binds it.
        /// </summary>
        private readonly ConnectionVPNViewController _connectionViewController = new ConnectionVPNViewController();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        
            // Because this binds to the notifying "connectionOverride" key, replacing the override
            // model through the base setter also updates the child's Connection.
            _connectionViewController.Bind(
                new NSString(nameof(_connectionViewController.Connection)),
                this,
                "connectionOverride",
                ObjectHelper.NSDictionaryEmpty);

            _connectionViewController.Bind(
                new NSString(nameof(_connectionViewController.IsContext)),
                this,
                "overrideVPN",
                ObjectHelper.NSDictionaryEmpty);

            // Only the size is changed here, so the child view keeps its own origin; the
            // autoresizing mask then makes it track the box's size.
            _connectionViewController.View.SetFrameSize(new CGSize(gbVPN.Frame.Width, gbVPN.Frame.Height));
            _connectionViewController.View.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;
            
            // Assigning the content view places the child inside the box and replaces any content
            // the box had before.
            gbVPN.ContentView = _connectionViewController.View;
        }

        public void SaveConnectionFromControls(Connection connection)
        {
            _connectionViewController.SaveConnectionFromControls(connection);
        }
    }
}
