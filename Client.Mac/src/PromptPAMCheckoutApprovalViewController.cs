/*
 * Dialog content that shows a PAM checkout request, either for an approver to approve or deny, or
 * for check-in. The PamCheckout constructor stores the request and the mode. AwakeFromNib then
 * copies the request into key-value-observed properties read by the nib's bindings. It also sets
 * up an extra Deny button and retitles the dialog host's OK button to match the mode.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Pam.Dto;
using Foundation;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PamCheckout = Daldevel.RemoteDesktopManager.Business.PamCheckout;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PromptPAMCheckoutApprovalViewController")]
	public class PromptPAMCheckoutApprovalViewController : BaseViewController
	{
		string _approverMessage;
		string _checkoutOwner;
		string _checkoutReason;
		int _duration;
		bool _isCheckIn;
		string _requestedApprover;

		/// <summary>
		/// Each exported property wraps its assignment in WillChangeValue/DidChangeValue with the
		/// same key as its Export name, so bound controls refresh; a mismatched key would leave the
		/// UI stale.
		/// </summary>
		[Export("approverMessage")]
		public string ApproverMessage
		{
			get => _approverMessage;
			set
			{
				WillChangeValue("approverMessage");
				_approverMessage = value;
				DidChangeValue("approverMessage");
			}
		}

		[Export("checkoutOwner")]
		string CheckoutOwner
		{
			get => _checkoutOwner;
			set
			{
				WillChangeValue("checkoutOwner");
				_checkoutOwner = value;
				DidChangeValue("checkoutOwner");
			}
		}

		[Export("checkoutReason")]
		string CheckoutReason
		{
			get => _checkoutReason;
			set
			{
				WillChangeValue("checkoutReason");
				_checkoutReason = value;
				DidChangeValue("checkoutReason");
			}
		}

		[Export("duration")]
		public int Duration
		{
			get => _duration;
			set
			{
				WillChangeValue("duration");
				_duration = value;
				DidChangeValue("duration");
			}
		}

		[Export("isCheckIn")]
		bool IsCheckIn
		{
			get => _isCheckIn;
			set
			{
				WillChangeValue("isCheckIn");
				_isCheckIn = value;
				DidChangeValue("isCheckIn");
			}
		}

		[Export("requestedApprover")]
		string RequestedApprover
		{
			get => _requestedApprover;
			set
			{
				WillChangeValue("requestedApprover");
				_requestedApprover = value;
				DidChangeValue("requestedApprover");
			}
		}

		[Outlet]
		HeaderView hvHeader { get; set; }

		[Outlet]
		NSTextFieldCell numDuration { get; set; }

		[Outlet]
		NSTextView tvApproverMessage { get; set; }

		[Outlet]
		NSTextView tvCheckoutReason { get; set; }

		/// <summary>
		/// Built in code rather than from the nib and returned through AdditionalDialogControls; it
		/// is configured in AwakeFromNib.
		/// </summary>
		NSButton btnDeny = new NSButton();
		readonly PamCheckout _pamCheckout;

		#region Constructors

		public PromptPAMCheckoutApprovalViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PromptPAMCheckoutApprovalViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// IsCheckIn is set here, before the nib loads, because AwakeFromNib reads it. Only this
		/// constructor sets _pamCheckout, which AwakeFromNib dereferences.
		/// </summary>
		public PromptPAMCheckoutApprovalViewController(PamCheckout pamCheckout, bool isCheckIn) : base("PromptPAMCheckoutApprovalViewController", NSBundle.MainBundle)
		{
			IsCheckIn = isCheckIn;
			_pamCheckout = pamCheckout;
		}

		#endregion

		public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { btnDeny };

		new public PromptPAMCheckoutApprovalView View => (PromptPAMCheckoutApprovalView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeader.Title = UIResources.gbPromptPAMCheckoutApproval;
			hvHeader.Image = ImageResources.DashboardCheckOutLarge;
			
			btnDeny.Title = UIResources.butDeny;
			btnDeny.BezelStyle = NSBezelStyle.Rounded;
			btnDeny.Bordered = true;
			btnDeny.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			btnDeny.SetButtonType(NSButtonType.MomentaryPushIn);

			// In check-in mode there is nothing to deny, so only the OK button is shown.
			btnDeny.Hidden = IsCheckIn;

			// Denial closes the dialog with DialogResult.No, which keeps it distinct from the OK
			// result used for approve or check-in.
			btnDeny.Activated += (s, e) => this.DialogHost.Close(DialogResult.No);

			// These go through the property setters, not the fields, so the change notifications
			// reach the bound fields.
			CheckoutOwner = _pamCheckout.UserName;
			RequestedApprover = _pamCheckout.ApproverName;
			CheckoutReason = _pamCheckout.Reason;
			Duration = _pamCheckout.Duration;
			ApproverMessage = _pamCheckout.ApproverMessage;
			tvCheckoutReason.Editable = false;

			// The approver message is editable only when approving. For a check-in it is shown
			// read-only next to the read-only reason.
			if (IsCheckIn)
			{
				DialogHost.OKButton.Title = UIResources.butCheckIn;
				tvApproverMessage.Editable = false;
			}
			else
			{
				DialogHost.OKButton.Title = UIResources.butApprove;
				tvApproverMessage.Editable = true;
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}

			if (numDuration != null)
			{
				numDuration.Dispose();
				numDuration = null;
			}

			if (tvApproverMessage != null)
			{
				tvApproverMessage.Dispose();
				tvApproverMessage = null;
			}

			if (tvCheckoutReason != null)
			{
				tvCheckoutReason.Dispose();
				tvCheckoutReason = null;
			}
		}
	}
}
