/*
 * Shows a failed connection as a dialog page with a message and a details area that can be opened
 * or closed, and offers cancel or a go-offline/stay-offline choice. Each bound property wraps its
 * write in WillChangeValue/DidChangeValue, so controls bound in the nib and in AwakeFromNib follow
 * changes. AwakeFromNib relabels the host's OK button as cancel, binds the host's cancel button
 * title to butGoOfflineTitle, and adds a details button whose hidden state is bound to
 * canShowDetails. The host's OK click closes with Cancel and its cancel click closes with Yes.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionErrorViewController")]
	public class ConnectionErrorViewController : Client.BaseViewController
	{
		/// <summary>
		/// Extra control handed to the dialog host through AdditionalDialogControls; each click
		/// toggles the details area.
		/// </summary>
		readonly NSButton detailsButton = new NSButton();
		/// <summary>
		/// Title bound to the host's cancel button; the OfflineModeAvailable setter rewrites it.
		/// </summary>
		string _buttonTitle = UIResources.butGoOffline;

		bool _canShowDetails = true;

		string _details;
		string _message;
		bool _offlineModeAvailable;
		bool _detailsEditable;
		bool _detailsVisible;

		public ConnectionErrorViewController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public ConnectionErrorViewController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		public ConnectionErrorViewController() : base("ConnectionErrorViewController", NSBundle.MainBundle)
		{
			Initialize();
		}

		[Outlet]
		AppKit.NSLayoutConstraint gbDetailsHeight { get; set; }

		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		AppKit.NSImageView imageHeader { get; set; }

		/// <summary>
		/// Disposes each designer outlet that is set and nulls it, so a second call does nothing.
		/// </summary>
		private new void ReleaseDesignerOutlets()
		{
			if (imageHeader != null)
			{
				imageHeader.Dispose();
				imageHeader = null;
			}

			if (gbDetailsHeight != null)
			{
				gbDetailsHeight.Dispose();
				gbDetailsHeight = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				// Builds a new one-element array on each read, so the host always gets the same
				// single details button.
				return new NSControl[] { detailsButton };
			}
		}

		[Export("butGoOfflineTitle")]
		public string ButGoOfflineTitle
		{
			get
			{
				return _buttonTitle;
			}

			set
			{
				// The Will/Did pair lets the host's cancel button, bound to this key in
				// AwakeFromNib, pick up the new title.
				WillChangeValue("butGoOfflineTitle");
				_buttonTitle = value;
				DidChangeValue("butGoOfflineTitle");
			}
		}

		[Export("canShowDetails")]
		public bool CanShowDetails
		{
			get
			{
				return _canShowDetails;
			}
			set
			{
				WillChangeValue("canShowDetails");
				_canShowDetails = value;
				// Turning details off also collapses the details area, so hiding the button cannot
				// leave the area open.
				if (!CanShowDetails)
				{
					detailsVisible = false;
				}
				DidChangeValue("canShowDetails");
			}
		}

		BaseConnectionDataSource _connectionDataSource;
		public BaseConnectionDataSource ConnectionDataSource
		{
			get
			{
				return _connectionDataSource;
			}
			set
			{
				_connectionDataSource = value;
			}
		}

		[Export("details")]
		public string Details
		{
			get
			{
				return _details;
			}
			set
			{
				// detailsEditable is true only while the details change is announced and false
				// again afterwards.
				detailsEditable = true;
				WillChangeValue("details");
				_details = value;
				DidChangeValue("details");
				detailsEditable = false;
			}
		}

		public Exception Exception { get; set; }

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

		[Export("offlineModeAvailable")]
		public bool OfflineModeAvailable { get => _offlineModeAvailable; set {
				WillChangeValue("offlineModeAvailable");
				_offlineModeAvailable = value;
				// Reads ConnectionDataSource.IsGoingOnline, so ConnectionDataSource must be set
				// before this setter runs. The title is "stay offline" when going online and "go
				// offline" otherwise.
				ButGoOfflineTitle = ConnectionDataSource.IsGoingOnline ? UIResources.butStayOffline : UIResources.butGoOffline;
				DidChangeValue("offlineModeAvailable");
			}
		}
		

		public new ConnectionErrorView View
		{
			get
			{
				return (ConnectionErrorView)base.View;
			}
		}

		[Export("detailsEditable")]
		private bool detailsEditable
		{
			get
			{
				return _detailsEditable;
			}
			set
			{
				WillChangeValue("detailsEditable");
				_detailsEditable = value;
				DidChangeValue("detailsEditable");
			}
		}

		[Export("detailsVisible")]
		private bool detailsVisible
		{
			get
			{
				return _detailsVisible;
			}
			set
			{
				WillChangeValue("detailsVisible");
				_detailsVisible = value;

				// The height constraint is only changed when a dialog host exists: 192 points when
				// open, 0 when closed.
				if (DialogHost != null)
				{
					gbDetailsHeight.Constant = _detailsVisible ? 192 : 0;
				}

				DidChangeValue("detailsVisible");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Title = UIResources.FrmConnectionError_WizardTitle;

			if (this.DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butCancel;
				DialogHost.CancelButton.Bind(Extensions.ToNSString("title"), this, "butGoOfflineTitle", ObjectHelper.NSDictionaryEmpty);
				// The offline button shows only when OfflineManager allows offline mode for this
				// data source and OfflineModeAvailable is true. It stays hidden for a
				// UserSecurityConnectionException.
				DialogHost.CancelButton.Hidden = !(OfflineManager.OfflineModeAvailable(this.ConnectionDataSource, true, null) && this.OfflineModeAvailable) || this.Exception is UserSecurityConnectionException;
			}

			// Self-assignment runs the setter once the outlets are loaded, so the constraint
			// height matches the current state (0 at first, since the field starts false).
			detailsVisible = detailsVisible;


			detailsButton.Title = UIResources.butDetails;
			detailsButton.BezelStyle = NSBezelStyle.Rounded;
			detailsButton.Bordered = true;
			detailsButton.Font = NSFont.SystemFontOfSize(13);
			detailsButton.SetButtonType(NSButtonType.MomentaryPushIn);
			detailsButton.Activated += DetailsButton_Activated;
			// Negated binding: the button is hidden (via the negate transformer) whenever
			// canShowDetails is false.
			detailsButton.Bind(Extensions.ToNSString("hidden"), this, "canShowDetails", Foundation.NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
		}

		/// <summary>
		/// Returns false on every path, so the dialog result comes only from the Close call below.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			DialogHost?.Close(System.Windows.Forms.DialogResult.Cancel);

			return false;
		}

		protected override bool OnBeforeCancelClick()
		{
			if (!base.OnBeforeCancelClick())
			{
				return false;
			}

			// The cancel button carries the offline choice, so it closes with Yes, not Cancel.
			DialogHost?.Close(System.Windows.Forms.DialogResult.Yes);

			return false;
		}

		private void DetailsButton_Activated(object sender, EventArgs e)
		{
			detailsVisible = !detailsVisible;
		}
	}
}
