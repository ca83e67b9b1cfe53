/*
 * Defines an empty view class and the controller of a dialog page that shows a connection status
 * message. When the nib wakes, the controller fills its header with a title and image from
 * resources. Initialize sets up a push button that the page offers through
 * AdditionalDialogControls, and pressing it runs AddUserDateButton_Activated. Message and
 * HeaderImage are exported as key-value coded properties, so observers of "message" and
 * "headerImage" are told of each change.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Foundation;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

    [Register(nameof(ConnectionStatusMessageView))]
	public class ConnectionStatusMessageView : BaseView
	{
		public ConnectionStatusMessageView (IntPtr handle) : base (handle) { }
		[Export ("initWithCoder:")]
		public ConnectionStatusMessageView (NSCoder coder) : base (coder) { }

		void ReleaseDesignerOutlets ()
		{
		}
	}

	[Register(nameof(ConnectionStatusMessageViewController))]
	public partial class ConnectionStatusMessageViewController : BaseViewController
	{
		#region Contructors

		public ConnectionStatusMessageViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionStatusMessageViewController (NSCoder coder) : base (coder)
		{
		}

		public ConnectionStatusMessageViewController () : base ("ConnectionStatusMessageViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Outlets

		[Outlet]
		HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// Disposes the header outlet once and nulls it, so a second call does nothing.
			if (headerView != null)
			{
				headerView.Dispose ();
				headerView = null;
			}
		}

		#endregion

		#region Methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			headerView.Title = Properties.UIResources.FrmConnectionStatusMessage_WizardTitle;
			headerView.Image = Managers.ImageResources.RibbonPlayListLarge;
		}

		/// <summary>
		/// Created with the controller, so it already exists when Initialize configures it and when
		/// AdditionalDialogControls hands it out.
		/// </summary>
		readonly NSButton addUserDateButton = new NSButton();

		protected override void Initialize()
		{
			base.Initialize();
			addUserDateButton.Title = Properties.UIResources.butAddUserDate;
			addUserDateButton.BezelStyle = NSBezelStyle.Rounded;
			addUserDateButton.Bordered = true;
			addUserDateButton.Font = NSFont.SystemFontOfSize(13);
			addUserDateButton.SetButtonType(NSButtonType.MomentaryPushIn);

			addUserDateButton.Activated += AddUserDateButton_Activated;
		}

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				// The sequence holds only this one button, and every enumeration yields the same
				// instance.
				yield return addUserDateButton;
			}
		}

		#endregion

		#region Properties
		[Export("headerImage")]
		public NSImage HeaderImage
		{
			get
			{
				return _headerImage;
			}
			set
			{
				// The Will/Did pair around the assignment is what lets key-value observers see the
				// new image; a bare field write would go unnoticed.
				WillChangeValue("headerImage");
				_headerImage = value;
				DidChangeValue("headerImage");
			}
		}
		NSImage _headerImage;

		[Export("message")]
		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				WillChangeValue("message");
				_message = value;
				DidChangeValue("message");
			}
		}

		public new ConnectionStatusMessageView View
		{
			get { return (ConnectionStatusMessageView)base.View; }
		}

		string _message;
		#endregion
	}
}
