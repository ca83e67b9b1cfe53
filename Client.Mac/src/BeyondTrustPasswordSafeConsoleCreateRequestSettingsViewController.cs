/*
 * Collects the options for a Beyond Trust password safe request from a nib-built form: session
 * type, duration and a required reason. It exposes these as read-only properties for the caller.
 * The constructor records IsRequest, which AwakeFromNib reads to move the reason fields up under
 * the header. AwakeFromNib also fills the session type popup from the enum and copies the
 * stepper's starting value into the duration field. SetConnectionType and SetDuration preset the
 * controls, and OnBeforeOKClick rejects an empty reason.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController")]
	public partial class BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController : Client.BaseViewController
	{
	   [Export("isRequest")]
	   public bool IsRequest { get; set; }

        /// <summary>
        /// Returns the field's text unparsed, whether it came from the stepper, SetDuration or
        /// typing.
        /// </summary>
        public string Duration => txtDuration.StringValue;

        public string Reason => txtReason.Value;

        /// <summary>
        /// The popup omits the first enum member, so this cast offsets the index by one;
        /// adding or reordering enum members shifts the mapping.
        /// </summary>
        public BeyondTrustPasswordSafeConsoleSessionType SessionType => (BeyondTrustPasswordSafeConsoleSessionType) ((int) cbConnectionType.IndexOfSelectedItem + 1);

        /// <summary>
        /// This property is write-only. Setting it to true disables the duration field; the stepper
        /// is not touched here.
        /// </summary>
        public bool SessionTypeOnly
        {
            set
            {
                txtDuration.Enabled = !value;
            }
        }

        public new BeyondTrustPasswordSafeConsoleCreateRequestSettingsView View => (BeyondTrustPasswordSafeConsoleCreateRequestSettingsView) base.View;

        public BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController (IntPtr handle) : base (handle)
	    {
	    }

	    [Export ("initWithCoder:")]
	    public BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController (NSCoder coder) : base (coder)
	    {
	    }

        public BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController(bool isRequest = false) : base(nameof(BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController), NSBundle.MainBundle)
        {
            // IsRequest is stored before the nib loads, because AwakeFromNib reads it to choose
            // the layout; changing it later does not move the fields.
            IsRequest = isRequest;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (IsRequest)
            {
                // The nib's own top constraints are removed first, or they would conflict with the
                // header-relative ones added below.
                View.RemoveConstraint(consTopTxtReason);
                View.RemoveConstraint(consTopTxtfieldReason);

                View.AddConstraint(NSLayoutConstraint.Create(txtFieldReason, NSLayoutAttribute.Top, NSLayoutRelation.Equal, hvHeader, NSLayoutAttribute.Bottom, 1, 15));
                View.AddConstraint(NSLayoutConstraint.Create(txtReason, NSLayoutAttribute.Top, NSLayoutRelation.Equal, hvHeader, NSLayoutAttribute.Bottom, 1, 15));
                View.AddConstraint(NSLayoutConstraint.Create(txtReason, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 20));
            }

            hvHeader.NSImage = ImageResources.DashboardBeyondTrustPasswordSafeConsoleOpenDirectlyLarge.ToNSImage();
            hvHeader.Title = "Beyond Trust";

            txtDuration.StringValue = this.stepperDuration.StringValue;

            cbConnectionType.RemoveAllItems();

            var types = Enum.GetNames(typeof(BeyondTrustPasswordSafeConsoleSessionType));
            // Enum.GetNames returns names in value order. Dropping the first one makes popup index
            // 0 show the second member, which SessionType maps back with its +1.
            types = types.Skip(1).ToArray();

            cbConnectionType.AddItems(types);
        }

        public void SetConnectionType(string connectionType)
        {
            // The match is case-insensitive and covers only two keywords. Any other value, such as
            // "rdp", leaves the current popup selection unchanged.
            if (connectionType.ToLowerInvariant() == "ssh")
            {
                cbConnectionType.SelectItem(BeyondTrustPasswordSafeConsoleSessionType.SSH.ToString());
            }

            if (connectionType.ToLowerInvariant() == "winrm")
            {
                cbConnectionType.SelectItem(BeyondTrustPasswordSafeConsoleSessionType.RDP.ToString());
            }
        }

        public void SetDuration(int duration)
        {
            // A value below the stepper's minimum is ignored rather than clamped. The stepper's
            // own value is not updated in either case.
            if (duration < stepperDuration.MinValue)
            {
                return;
            }

            txtDuration.StringValue = duration.ToString();
        }

        public override bool OnBeforeOKClick()
        {
            // Only null or empty text is rejected, so a reason made of spaces passes.
            if (string.IsNullOrEmpty(this.txtReason.Value))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheReasonIsRequired);
                return false;
            }

            return true;
        }
        
        #region Events
	    
	    partial void StepperDuration_Click(Foundation.NSObject sender)
	    {
	        txtDuration.StringValue = this.stepperDuration.StringValue;
	    }

        #endregion
    }
}
