/*
 * Edits the two secret fields of a safe-deposit connection by binding two password views straight
 * to the connection model. The box number edits the data entry's "username" key and the passcode
 * edits its "password" key, so typing writes through to the model with no copy step. Both fields
 * are editable only while the controller's IsNotImportInProgress value is true. The attribute ties
 * this editor to the safe-deposit descriptor type.
 */
using System;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

using AppKit;
using AppKit.Extension;
using Foundation;

using Client;
using Core.Graphics;
using Core.Models.Session;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("SafetyDepositSettingsViewController")]
	[EditorForTypeDescriptor(typeof (DataEntrySafeDepositConnectionTypeDescriptor))]
	public class SafetyDepositSettingsViewController : BaseSettingsViewController
	{
		public SafetyDepositSettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public SafetyDepositSettingsViewController (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Passes the descriptor and the same-named nib in the main bundle to the base settings
		/// controller.
		/// </summary>
		public SafetyDepositSettingsViewController (Business.IConnectionTypeDescriptor descriptor) : base (descriptor, "SafetyDepositSettingsViewController", NSBundle.MainBundle)
		{
		}
		
		public new SafetyDepositSettingsView View {
			get {
				return (SafetyDepositSettingsView) base.View;
			}
		}
		
		[Outlet]
		Client.Controls.RDMPasswordView pvBoxNumber { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPasscode { get; set; }
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			
			pvBoxNumber.ShowToggleButton = true;
			pvBoxNumber.ShowOptionButton = false;
			// ConnectionModel and its DataEntry must already exist when AwakeFromNib runs, since
			// they are the binding targets.
			pvBoxNumber.TextField.Bind ("value", ConnectionModel.DataEntry, "username", ObjectHelper.NSDictionaryEmpty);
			pvBoxNumber.TextField.Bind ("editable", this, "IsNotImportInProgress", ObjectHelper.NSDictionaryEmpty);
			pvBoxNumber.Bind ("CredentialPasswordAlias", ConnectionModel, "CredentialPasswordAlias", ObjectHelper.NSDictionaryEmpty);
			
			// The passcode has no toggle button of its own; its visibility comes from the binding
			// below.
			pvPasscode.ShowOptionButton = false;
			pvPasscode.ShowToggleButton = false;
			pvPasscode.TextField.Bind ("value", ConnectionModel.DataEntry, "password", ObjectHelper.NSDictionaryEmpty);
			pvPasscode.TextField.Bind ("editable", this, "IsNotImportInProgress", ObjectHelper.NSDictionaryEmpty);
			// Passcode visibility follows the box number field, so whatever hides or shows that
			// field, such as its toggle button, does the same to the passcode.
			pvPasscode.TextField.Bind ("hidden", pvBoxNumber.TextField, "hidden", ObjectHelper.NSDictionaryEmpty);		
			pvPasscode.Bind ("CredentialPasswordAlias", ConnectionModel, "CredentialPasswordAlias", ObjectHelper.NSDictionaryEmpty);
		}
		
		void ReleaseDesignerOutlets ()
		{
			if (this.pvBoxNumber != null)
			{
				this.pvBoxNumber.Dispose ();
				this.pvBoxNumber = null;
			}
			if (this.pvPasscode != null)
			{
				this.pvPasscode.Dispose ();
				this.pvPasscode = null;
			}
		}
	}
}
