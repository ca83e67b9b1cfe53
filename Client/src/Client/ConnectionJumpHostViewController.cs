/*
 * Defines the controller for the jump-host page of the connection editor. The page is read-only
 * when it is opened in View mode.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client
{
	[Register("ConnectionJumpHostViewController")]
	public class ConnectionJumpHostViewController : ConnectionModelViewController
	{
		#region Properties

		private bool _isEditable;

		/// <summary>
		/// Exported under "isEditable" so the nib can bind to it. The setter is private, so only
		/// the constructor sets it.
		/// </summary>
		[Export("isEditable")]
		public bool IsEditable
		{
			get => _isEditable;
			private set => _isEditable = value;
		}

		public new ConnectionJumpHostView View
		{
			get { return (ConnectionJumpHostView)base.View; }
		}

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public ConnectionJumpHostViewController(IntPtr handle) : base(handle)
		{}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
        public ConnectionJumpHostViewController(NSCoder coder) : base(coder)
		{}

		public ConnectionJumpHostViewController(ConnectionEditMode connectionEditMode) : base("ConnectionJumpHostViewController")
		{
			// It is false only for ConnectionEditMode.View; every other edit mode makes the page
			// editable.
			IsEditable = connectionEditMode != ConnectionEditMode.View;
		}

		#endregion
	}
}
