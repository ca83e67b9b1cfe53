/*
 * Backs a confirmation dialog that shows machine name, user name, opened-since and comment strings
 * through key-value bindings. Each setter wraps its assignment in WillChangeValue/DidChangeValue
 * so that bound controls refresh. AwakeFromNib does two things once the nib loads. It retitles the
 * host dialog's OK button. If Connection was already assigned, it also loads a connection log list
 * and embeds that list's view inside the logListView placeholder.
 */
using System;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AlreadyOpenedConfirmationViewController")]
	public class AlreadyOpenedConfirmationViewController : BaseViewController
	{
		#region Members
		/// <summary>
		/// Placeholder outlet from the nib. The log list view is inserted into it as a subview.
		/// </summary>
		NSView _logListView;
		string _comment;
		/// <summary>
		/// Created only in AwakeFromNib, and only when both a dialog host and a Connection are
		/// present.
		/// </summary>
		ConnectionLogListViewController _logViewController;
		string _machineName;
		string _openedSince;
		string _userName;
		Connection _connection;

		#endregion

		public AlreadyOpenedConfirmationViewController (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public AlreadyOpenedConfirmationViewController (NSCoder coder) : base (coder) {}

		public AlreadyOpenedConfirmationViewController () : base ("AlreadyOpenedConfirmationView", NSBundle.MainBundle)
		{
		}

		#region Outlets
		[Outlet]
		NSView logListView
		{
			get { return _logListView; }
			set { _logListView = value; }
		}

		void ReleaseDesignerOutlets ()
		{
			// Disposes the placeholder outlet and clears the reference, so a second call does
			// nothing.
			if (logListView != null) {
				logListView.Dispose ();
				logListView = null;
			}
		}
		#endregion

		#region Bindings
		/// <summary>
		/// Gets/Sets the comment
		/// </summary>
		[Export("comment")]
		public string Comment
		{
			get { return _comment; }
			set { WillChangeValue("comment"); _comment = value; DidChangeValue("comment"); }
		}

        /// <summary>
        /// Has no binding export or change notification. It must be assigned before the nib wakes,
        /// because AwakeFromNib reads it only once.
        /// </summary>
        public Connection Connection { get { return _connection; } set { _connection = value; } }

        /// <summary>
        /// Gets/Sets the machine name
        /// </summary>
        [Export("machineName")]
		public string MachineName
		{
			get { return _machineName; }
			set { WillChangeValue("machineName"); _machineName = value; DidChangeValue("machineName"); }
		}

		/// <summary>
		/// Gets/Sets the "OpenedSince"
		/// </summary>
		[Export("openedSince")]
		public string OpenedSince
		{
			get { return _openedSince; }
			set { WillChangeValue("openedSince"); _openedSince = value; DidChangeValue("openedSince"); }
		}

		/// <summary>
		/// Wetherer to show the logList
		/// </summary>
		[Export("showLogs")]
		public bool ShowLogs
		{
			// Computed from the current security settings on every read. No change notification is
			// sent for it, so bound controls are not told if the setting changes afterwards.
			get { return SecurityManager.CustomSecurity.CanViewGlobalLogs; }
		}

		/// <summary>
		/// Gets/Sets the user name
		/// </summary>
		[Export("userName")]
		public string UserName
		{
			get { return _userName; }
			set { WillChangeValue("userName"); _userName = value; DidChangeValue("userName"); }
		}

		#endregion

		#region New View
		public new AlreadyOpenedConfirmationView View
		{
			get
			{
				// Throws InvalidCastException if the nib's root view is not an
				// AlreadyOpenedConfirmationView.
				return (AlreadyOpenedConfirmationView)base.View;
			}
		}
		#endregion

		#region View Lifecycle
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Without a dialog host, the method stops here, so the OK title stays unchanged and no
			// log list is built.
			if (this.DialogHost == null) 
                return;

			this.DialogHost.OKButton.Title = UIResources.butContinue;


            // A null Connection leaves the placeholder empty.
            if (Connection == null)
                return;

            _logViewController = new ConnectionLogListViewController(Connection);
			// The data is loaded before the view is sized and inserted, so the list shows its rows
			// as soon as it appears.
			_logViewController.LoadData();
			// The log list takes the placeholder's bounds and is added inside it.
			_logViewController.View.Frame = logListView.Bounds;
			logListView.AddSubview(_logViewController.View);
		}
		#endregion

	}
}
