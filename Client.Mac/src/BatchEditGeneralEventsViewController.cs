/*
 * Batch-edit page for connection events that hosts a ConnectionEventsViewController inside the
 * gbEvents box. AwakeFromNib binds the child's Connection to this controller's
 * "connectionOverride" key and its IsContext to "overrideEvents". It then sizes the child's view
 * to the box and installs it as the box content. SaveConnectionFromControls hands the target
 * connection to the child, so the events controls of this page are read by the child controller.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditGeneralEventsViewController")]
    public class BatchEditGeneralEventsViewController : BaseBatchEditGeneralViewController
    {
        /// <summary>
        /// Backing field for OverrideEvents; it changes only through the private setter, which
        /// raises the key-value notifications the child's IsContext binding listens to.
        /// </summary>
        private bool insOverrideEvents;

        public BatchEditGeneralEventsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchEditGeneralEventsViewController(NSCoder coder) : base(coder)
        {
        }

        public BatchEditGeneralEventsViewController() : base("BatchEditGeneralEventsViewController", NSBundle.MainBundle)
        {
        }

        [Outlet]
        private NSBox gbEvents
        {
            get;
            set;
        }

        void ReleaseDesignerOutlets()
        {
            if (gbEvents != null)
            {
                gbEvents.Dispose();
                gbEvents = null;
            }
        }

        [Export("overrideEvents")]
        public bool OverrideEvents
        {
            get
            {
                return insOverrideEvents;
            }
            private set
            {
                WillChangeValue("overrideEvents");
                insOverrideEvents = value;
                DidChangeValue("overrideEvents");
            }
        }

        public new BatchEditGeneralEventsView View
        {
            get
            {
                return (BatchEditGeneralEventsView)base.View;
            }
        }

        /// <summary>
        /// Created once with this controller, so it exists before AwakeFromNib binds it and before
        /// any SaveConnectionFromControls call.
        /// </summary>
        private readonly ConnectionEventsViewController _connectionViewController = new ConnectionEventsViewController();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Binding by key path means that a later replacement of ConnectionOverride through its
            // notifying setter also updates the child's Connection.
            _connectionViewController.Bind(new NSString(nameof(_connectionViewController.Connection)), this, "connectionOverride", ObjectHelper.NSDictionaryEmpty);
            _connectionViewController.Bind(new NSString(nameof(_connectionViewController.IsContext)), this, "overrideEvents", ObjectHelper.NSDictionaryEmpty);

            // The child view starts at the box's origin with the box's size, and the autoresizing
            // mask then keeps it filling the box as the box resizes.
            _connectionViewController.View.Frame = new CGRect(0, 0, gbEvents.Frame.Width, gbEvents.Frame.Height);
            _connectionViewController.View.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;

            this.gbEvents.ContentView = _connectionViewController.View;
        }

        /// <summary>
        /// Writes the values in the embedded events controls into the given connection.
        /// </summary>
        public void SaveConnectionFromControls(Connection connection)
        {
            _connectionViewController.SaveConnectionFromControls(connection);
        }
    }
}
