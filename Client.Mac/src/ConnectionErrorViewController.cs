/*
 * Drives a connection-error dialog whose view binds to this controller's exported key-value
 * properties; each setter wraps its change in WillChangeValue/DidChangeValue so bound controls
 * refresh. The caller sets ConnectionDataSource, Exception, Message and the offline flag.
 * AwakeFromNib then ties the host's cancel button to the offline state and builds a Details toggle
 * button that expands or collapses the details area through a height constraint. CanShowDetails
 * gates that toggle, and setting it false also collapses the area.
 */
using System;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client;
using System.Windows;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ConnectionErrorViewController")]
    public partial class ConnectionErrorViewController : BaseViewController
    {
        public ConnectionErrorViewController(IntPtr handle) : base (handle)
        {
	        Initialize ();
        }

        [Export ("initWithCoder:")]
        public ConnectionErrorViewController (NSCoder coder) : base (coder)
        {
	        Initialize ();
        }

        public ConnectionErrorViewController () : base ("ConnectionErrorViewController", NSBundle.MainBundle)
        {
	        Initialize ();
        }

        /// <summary>
        /// Built in code rather than in the XIB; AwakeFromNib sets its look and click handler, and
        /// AdditionalDialogControls hands it to the dialog host.
        /// </summary>
        readonly NSButton btnDetails = new NSButton ();

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] {btnDetails};

        /// <summary>
        /// Starts as the go-offline label; the OfflineModeAvailable setter switches it to the
        /// stay-offline label while the data source is going online.
        /// </summary>
        string butGoOfflineTitle = Properties.UIResources.butGoOffline;

        [Export ("butGoOfflineTitle")]
        public string ButGoOfflineTitle
        {
	        get { return butGoOfflineTitle; }
	        set
	        {
		        WillChangeValue ("butGoOfflineTitle");
		        butGoOfflineTitle = value;
		        DidChangeValue ("butGoOfflineTitle");
	        }
        }

        bool canShowDetails = true;

        [Export ("canShowDetails")]
        public bool CanShowDetails
        {
	        get { return canShowDetails; }
	        set
	        {
		        WillChangeValue ("canShowDetails");
		        canShowDetails = value;
		        // Turning details off also collapses the details area, so a disabled toggle cannot
		        // leave it expanded.
		        if (!CanShowDetails)
			        DetailsVisible = false;
		        DidChangeValue ("canShowDetails");
	        }
        }

        public BaseConnectionDataSource ConnectionDataSource { get; set; }

        string details;

        [Export ("details")]
        public string Details
        {
	        get { return details; }
	        set
	        {
		        // Details is editable only for the duration of this change notification and is
		        // read-only again afterwards.
		        DetailsEditable = true;
		        WillChangeValue ("details");
		        details = value;
		        DidChangeValue ("details");
		        DetailsEditable = false;
	        }
        }

        bool detailsEditable;

        [Export ("detailsEditable")]
        bool DetailsEditable
        {
	        get { return detailsEditable; }
	        set
	        {
		        WillChangeValue ("detailsEditable");
		        detailsEditable = value;
		        DidChangeValue ("detailsEditable");
	        }
        }

        bool detailsVisible;

        [Export ("detailsVisible")]
        bool DetailsVisible
        {
	        get { return detailsVisible; }
	        set
	        {
		        WillChangeValue ("detailsVisible");
		        detailsVisible = value;
		        // Before a dialog host exists, only the flag is stored; AwakeFromNib reassigns it
		        // to apply the constraint. 192 expands the details area and 0 collapses it fully.
		        if (DialogHost != null)
		        {
			        if (detailsVisible)
				        gbDetailsHeight.Constant = 192;
			        else
				        gbDetailsHeight.Constant = 0;
		        }

		        DidChangeValue ("detailsVisible");
	        }
        }

        public Exception Exception { get; set; }

        string message;

        [Export ("message")]
        public string Message
        {
	        get { return message; }
	        set
	        {
		        WillChangeValue ("message");
		        message = value;
		        DidChangeValue ("message");
	        }
        }

        bool offlineModeAvailable;

        [Export ("offlineModeAvailable")]
        public bool OfflineModeAvailable
        {
	        get { return offlineModeAvailable; }
	        set
	        {
		        WillChangeValue ("offlineModeAvailable");
		        offlineModeAvailable = value;
		        // Reads ConnectionDataSource, so that property must be assigned before this one.
		        ButGoOfflineTitle = ConnectionDataSource.IsGoingOnline ? Properties.UIResources.butStayOffline : Properties.UIResources.butGoOffline;
		        DidChangeValue ("offlineModeAvailable");
	        }
        }

        public override void AwakeFromNib ()
        {
	        base.AwakeFromNib ();

	        hvHeaderView.Title = Properties.UIResources.FrmConnectionError_WizardTitle;

	        if (DialogHost != null)
	        {
		        // The binding hides the cancel button whenever offlineModeAvailable is false and
		        // keeps following later changes; the next line sets the initial state with
		        // stricter rules. Example: offline mode available in both places but Exception is
		        // a UserSecurityConnectionException gives Hidden true.
		        DialogHost.CancelButton.Bind (new NSString ("Hidden"), this, "offlineModeAvailable", NSDictionary.FromObjectAndKey (AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
		        DialogHost.CancelButton.Hidden = !(OfflineManager.OfflineModeAvailable (ConnectionDataSource) && OfflineModeAvailable
		                                           && !(Exception is UserSecurityConnectionException));
	        }

	        // Reruns the setter so the height constraint matches the stored flag, since earlier
	        // assignments may have skipped it while DialogHost was null.
	        DetailsVisible = DetailsVisible;

	        btnDetails.Title = Properties.UIResources.butDetails;
	        btnDetails.BezelStyle = NSBezelStyle.Rounded;
	        btnDetails.Bordered = true;
	        btnDetails.Font = NSFont.SystemFontOfSize (13);
	        btnDetails.SetButtonType (NSButtonType.PushOnPushOff);
	        // Each click flips the details area between expanded and collapsed.
	        btnDetails.Activated += (sender, e) => { DetailsVisible = !DetailsVisible; };
	        // Bound to "canShowDetails", so the button's enabled state
	        // follows that flag.
	        btnDetails.Bind (new NSString ("enabled"), this, "canShowDetails", ObjectHelper.NSDictionaryEmpty);
        }

        public new ConnectionErrorView View => (ConnectionErrorView)base.View;
    }
}
