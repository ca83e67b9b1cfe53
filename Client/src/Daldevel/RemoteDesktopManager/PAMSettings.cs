/*
 * Dialog content for a PAM checkout, used either to approve or deny a pending checkout or to check
 * one in. The (PamCheckout, bool) constructor stores the checkout and the mode. AwakeFromNib
 * copies the owner, approver, reason, duration and approver message into properties exported under
 * key-value coding names. It also configures the host dialog's buttons: OK is relabelled for
 * approve or check-in. An extra Deny button, handed to the host through AdditionalDialogControls,
 * closes the dialog with DialogResult.No.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Pam.Dto;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Root view type that the nib instantiates; it only forwards the two native constructors.
	/// </summary>
	[RegisterAttribute("PromptPAMCheckoutApprovalView")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class PromptPAMCheckoutApprovalView : BaseView
	{
		public PromptPAMCheckoutApprovalView(IntPtr handle) : base(handle)
		{
		}

		[ExportAttribute("initWithCoder:")]
		public PromptPAMCheckoutApprovalView(NSCoder coder) : base(coder)
		{
		}
	}

	[RegisterAttribute("PromptPAMCheckoutApprovalViewController")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class PromptPAMCheckoutApprovalViewController : BaseViewController
	{
		/// <summary>
		/// Source of every displayed value. Only the (PamCheckout, bool) constructor sets it, and
		/// AwakeFromNib dereferences it.
		/// </summary>
		private readonly PamCheckout PamCheckout;
		private string approverMessage;
		private string checkoutOwner;
		private string checkoutReason;
		private int duration;
		private bool isCheckIn;
		private string requestedApprover;
		/// <summary>
		/// Deny button built in code rather than in the nib. The host gets it from
		/// AdditionalDialogControls, and AwakeFromNib styles it and wires its click.
		/// </summary>
		private NSButton OtherButton = new NSButton();

		public PromptPAMCheckoutApprovalViewController(IntPtr handle) : base(handle)
		{
		}

		[ExportAttribute("initWithCoder:")]
		public PromptPAMCheckoutApprovalViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the PromptPAMCheckoutApproval nib. isCheckIn goes through the property setter so
		/// its change notifications fire.
		/// </summary>
		public PromptPAMCheckoutApprovalViewController(PamCheckout pamCheckout, bool isCheckIn) : base("PromptPAMCheckoutApproval", NSBundle.MainBundle)
		{
			this.IsCheckIn = isCheckIn;
			this.PamCheckout = pamCheckout;
		}

		[ExportAttribute("approverMessage")]
		public string ApproverMessage
		{
			get { return this.approverMessage; }
			set
			{
				// The WillChangeValue/DidChangeValue pair around the assignment is what lets
				// bindings on the approverMessage key see the new value. Every exported property
				// in this class follows the same pattern with its own key.
				this.WillChangeValue("approverMessage");
				this.approverMessage = value;
				this.DidChangeValue("approverMessage");
			}
		}

		[ExportAttribute("duration")]
		public int Duration
		{
			get { return this.duration; }
			set
			{
				this.WillChangeValue("duration");
				this.duration = value;
				this.DidChangeValue("duration");
			}
		}

        /// <summary>
        /// A new array is built on each read, but it always holds the same OtherButton instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { this.OtherButton };

        public new PromptPAMCheckoutApprovalView View
		{
			get
			{
				return (PromptPAMCheckoutApprovalView)base.View;
			}
		}

		[ExportAttribute("checkoutOwner")]
		private string CheckoutOwner
		{
			get { return this.checkoutOwner; }
			set
			{
				this.WillChangeValue("checkoutOwner");
				this.checkoutOwner = value;
				this.DidChangeValue("checkoutOwner");
			}
		}

		[ExportAttribute("checkoutReason")]
		private string CheckoutReason
		{
			get { return this.checkoutReason; }
			set
			{
				this.WillChangeValue("checkoutReason");
				this.checkoutReason = value;
				this.DidChangeValue("checkoutReason");
			}
		}

		[ExportAttribute("isCheckIn")]
		private bool IsCheckIn
		{
			get { return this.isCheckIn; }
			set
			{
				this.WillChangeValue("isCheckIn");
				this.isCheckIn = value;
				this.DidChangeValue("isCheckIn");
			}
		}

		[ExportAttribute("requestedApprover")]
		private string RequestedApprover
		{
			get { return this.requestedApprover; }
			set
			{
				this.WillChangeValue("requestedApprover");
				this.requestedApprover = value;
				this.DidChangeValue("requestedApprover");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeader.Title = UIResources.gbPromptPAMCheckoutApproval;
			this.hvHeader.Image = ImageResources.DashboardCheckOutLarge;

			this.OtherButton.Title = UIResources.butDeny;
			this.OtherButton.BezelStyle = NSBezelStyle.Rounded;
			this.OtherButton.Bordered = true;
			this.OtherButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			this.OtherButton.SetButtonType(NSButtonType.MomentaryPushIn);
			this.OtherButton.Hidden = this.IsCheckIn;
			// Deny closes the host dialog with DialogResult.No. In check-in mode the button was
			// hidden just above, so OK is the only action left.
			this.OtherButton.Activated += (o, e) => DialogHost.Close(System.Windows.Forms.DialogResult.No);

			this.CheckoutOwner = this.PamCheckout.UserName;
			this.RequestedApprover = this.PamCheckout.ApproverName;
			this.CheckoutReason = this.PamCheckout.Reason;
			// A checkout without a duration shows 0 instead of null. For example, Duration null
			// becomes 0, while Duration 30 stays 30.
			this.Duration = this.PamCheckout.Duration ?? 0;
			this.ApproverMessage = this.PamCheckout.ApproverMessage;

			// The requester's reason is always read-only. The approver message is editable only
			// when approving.
			this.tvCheckoutReason.Editable = false;

			if (this.IsCheckIn)
			{
				// Check-in mode: OK reads Check In, and the approver message is shown but locked.
				this.DialogHost.OKButton.Title = UIResources.butCheckIn;
				this.tvApproverMessage.Editable = false;
			}
			else
			{
				this.DialogHost.OKButton.Title = UIResources.butApprove;
				this.tvApproverMessage.Editable = true;
			}

		}

		[Outlet]
		private HeaderView hvHeader { get; set; }

		[Outlet]
		private NSTextFieldCell numDuration { get; set; }

		[Outlet]
		private NSTextView tvApproverMessage { get; set; }

		[Outlet]
		private NSTextView tvCheckoutReason { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (this.hvHeader != null)
			{
				this.hvHeader.Dispose();
				this.hvHeader = null;
			}

			if (this.numDuration != null)
			{
				this.numDuration.Dispose();
				this.numDuration = null;
			}

			if (this.tvApproverMessage != null)
			{
				this.tvApproverMessage.Dispose();
				this.tvApproverMessage = null;
			}

			if (this.tvCheckoutReason != null)
			{
				this.tvCheckoutReason.Dispose();
				this.tvCheckoutReason = null;
			}
		}
	}
}
