/*
 * Controller that lists the checkout requests on one connection's PAM data that are still pending
 * and that the current user may approve, and lets the user open one for processing. AwakeFromNib
 * sets the header, binds the action button to the array controller's selection, turns the dialog
 * into a single Close button and fills the list. LoadPendingRequest filters the connection's
 * checkouts through PamCheckoutManager and wraps each one in PendingCheckoutItem, whose exported
 * keys feed the nib bindings. ViewRequest is reached from the action button or a double click. It
 * hands the selected checkout to PAMManager and, when that reports success, refreshes the vault UI
 * and reloads the list.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.PamDashboard;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Pam.Dto;
using Foundation;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PamConnectionPendingCheckoutsViewController")]
    public class PamConnectionPendingCheckoutsViewController : BaseViewController
    {
        /// <summary>
        /// Connection whose PAM permissions and checkouts drive the list. The engine constructor
        /// sets it, and LoadPendingRequest and ViewRequest read it.
        /// </summary>
        private readonly Connection connection;

        public PamConnectionPendingCheckoutsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PamConnectionPendingCheckoutsViewController(NSCoder coder) : base(coder)
        {
        }

        public PamConnectionPendingCheckoutsViewController(ConnectionEngine engine, Connection connection) : base(engine, nameof(PamConnectionPendingCheckoutsView), NSBundle.MainBundle)
        {
            this.connection = connection;
        }

        public new PamConnectionPendingCheckoutsView View => (PamConnectionPendingCheckoutsView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.lblPendingCheckouts;
            headerView.Image = ImageResources.GetSvgLargeImage("TabList", Managers.ImagePaletteType.IdentifyPam);

            // The view-request button is enabled while the array controller has any selection,
            // through HasSelectionTransformer bound to selectionIndexes.
            abPendingCheckouts.AddActionButton(ViewRequest, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblViewRequestDetail).Bind("enabled", acPendingCheckouts, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });

            // The host dialog shows only its OK button, relabeled Close, so it works as a plain
            // dismiss button.
            DialogHost.CancelButton.Hidden = true;
            DialogHost.OKButton.Title = UIResources.lblClose;

            LoadPendingRequest();
        }

        private void LoadPendingRequest()
        {
            // Without approval rights the method returns before touching Content, so the array
            // controller keeps whatever content it already had.
            if (!connection.PAM.Permissions.CanApproveCheckoutRequest)
                return;

            var checkoutManager = new PamCheckoutManager(EngineCurrencyManager.DataSourceEngine.DataSource.Pam);
            // A checkout is kept only if it is pending and CanApproveOthersOrOwnCheckout accepts
            // it under this own-checkout policy.
            var checkoutPolicy = connection.PAM.Permissions.CanApproveOwnCheckout;

            var pamCheckouts = new SortableBindingList<PamCheckout>();
            pamCheckouts.AddRange(connection.PAM.Checkouts.Where(c => checkoutManager.CheckoutIsPending(c) && checkoutManager.CanApproveOthersOrOwnCheckout(c, checkoutPolicy)));

            // Each kept checkout is wrapped so the bindings can read its exported keys.
            NSMutableArray pendingCheckouts = [];

            foreach (var pamCheckout in pamCheckouts)
            {
                pendingCheckouts.Add(new PendingCheckoutItem(pamCheckout));
            }

            // Content is replaced wholesale on every call, so reloading never appends duplicates.
            acPendingCheckouts.Content = pendingCheckouts;
        }

        private void ViewRequest(object sender, EventArgs args)
        {
            if (acPendingCheckouts.SelectedObjects.Length == 0)
                return;

            var checkouts = connection.PAM.Checkouts;

            // Item1 of the tuple returned by HasActiveCheckout reports an active checkout among
            // this connection's checkouts. While one exists, no request is opened and a message is
            // shown instead.
            if (PamCheckoutManager.HasActiveCheckout(checkouts).Item1)
            {
                UIManager.ShowMessage(MsgResources.PamAlreadyCheckedOut);            
                return;
            }

            // Only the first selected object is processed, even if several rows are selected.
            var item = acPendingCheckouts.SelectedObjects[0] as PendingCheckoutItem;
            if (item == null)
                return;

            var pamCheckout = item.pamCheckout;
            // Fills ResolvedPermissions from the connection only when the checkout has none, so a
            // value that is already set is kept.
            pamCheckout.ResolvedPermissions ??= connection.PAM.Permissions;

            // The wait indicator, the vault refresh and the reload run only when
            // ProcessCheckoutRequest returns true. On false the list is left as it was.
            if (PAMManager.ProcessCheckoutRequest(pamCheckout, EngineCurrencyManager.DataSourceEngine.DataSource.Pam))
            {
                UIManager.ShowWaitProgress(UIResources.lblProcessing);
                PamVaultManager.RefreshUI(new PamAccountViewModel(connection));
                LoadPendingRequest();
                UIManager.HideWaitProgress();
            }
        }

        [Outlet]
        private ActionBar abPendingCheckouts { get; set; }

        [Outlet]
        private NSArrayController acPendingCheckouts { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        /// <summary>
        /// Double-clicking a row takes the same path as the action button, with null event args.
        /// </summary>
        [Action("CheckOutDoubleClick:")]
        private void CheckOutDoubleClick(NSObject sender) => ViewRequest(sender, null);

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so a second call finds them null and does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (abPendingCheckouts != null)
            {
                abPendingCheckouts.Dispose();
                abPendingCheckouts = null;
            }

            if (acPendingCheckouts != null)
            {
                acPendingCheckouts.Dispose();
                acPendingCheckouts = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        /// <summary>
        /// NSObject wrapper that exposes a checkout to key-value bindings under duration, username,
        /// requestDateTime, requestEndTime and approverName. A missing request or end time becomes
        /// a null NSDate.
        /// </summary>
        public class PendingCheckoutItem(PamCheckout pamCheckout) : NSObject
        {
            public PamCheckout pamCheckout { get; private set; } = pamCheckout;

            [Export("duration")]
            private int Duration => pamCheckout.Duration;

            [Export("username")]
            private string Username => this.pamCheckout.UserName;

            [Export("requestDateTime")]
            private NSDate RequestDateTime => (NSDate)this.pamCheckout.RequestDateTime?.ToNSDate();

            [Export("requestEndTime")]
            private NSDate RequestEndTime => (NSDate)this.pamCheckout.RequestEndTime?.ToNSDate();

            [Export("approverName")]
            private string ApproverName => this.pamCheckout.ApproverName;
        }
    }
}
