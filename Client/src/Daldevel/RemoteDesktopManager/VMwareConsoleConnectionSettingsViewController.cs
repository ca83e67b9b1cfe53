/*
 * Edits VMware console connection settings and is registered for
 * VMwareConsoleConnectionTypeDescriptor. Four KVC-exported properties read and write the
 * connection's VMWare server, user name, password and always-prompt flag directly, wrapping each
 * set in WillChangeValue/DidChangeValue so bound controls refresh. AwakeFromNib binds the password
 * field to the password and enables the password view only while always-prompt is off. The browse
 * action fills the host from a host picker. The always-prompt checkbox action clears the stored
 * password once prompting is on.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Views;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptorAttribute (typeof (VMwareConsoleConnectionTypeDescriptor))]
	[Register ("VMwareConsoleConnectionSettingsViewController")]
	public class VMwareConsoleConnectionSettingsViewController : BaseSettingsViewController
	{
		public VMwareConsoleConnectionSettingsViewController (IntPtr handle) : base (handle) { }

		[Export("initWithCoder:")]
		public VMwareConsoleConnectionSettingsViewController (NSCoder coder) : base (coder) { }

		public VMwareConsoleConnectionSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "VMwareConsoleConnectionSettingsView", NSBundle.MainBundle) {}

		public new VMwareConsoleConnectionSettingsView View {
			get { return (VMwareConsoleConnectionSettingsView)base.View; }
		}

		[Export ("vmWareAlwaysPrompt")]
		public bool VMwareAlwaysPrompt {
			get { return ConnectionModel.Connection.VMWare.AlwaysAskForPassword; }
			set {
				// The will/did pair notifies observers under the exported key, so bindings to
				// "vmWareAlwaysPrompt", including the password view's enabled state, update even
				// when the value is set from code.
				WillChangeValue ("vmWareAlwaysPrompt");
				ConnectionModel.Connection.VMWare.AlwaysAskForPassword = value;
				DidChangeValue ("vmWareAlwaysPrompt");
			}
		}
		[Export ("vmWareHost")]
		public string VMwareHost {
			get { return ConnectionModel.Connection.VMWare.Server; }
			set {
				WillChangeValue ("vmWareHost");
				ConnectionModel.Connection.VMWare.Server = value;
				DidChangeValue ("vmWareHost");
			}
		}
		[Export ("vmWarePassword")]
		public string VMwarePassword {
			get { return ConnectionModel.Connection.VMWare.Password; }
			set {
				WillChangeValue ("vmWarePassword");
				ConnectionModel.Connection.VMWare.Password = value;
				DidChangeValue ("vmWarePassword");
			}
		}
		[Export ("vmWareUsername")]
		public string VMwareUsername {
			get { return ConnectionModel.Connection.VMWare.UserName; }
			set {
				WillChangeValue ("vmWareUsername");
				ConnectionModel.Connection.VMWare.UserName = value;
				DidChangeValue ("vmWareUsername");
			}
		}

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		public override void AwakeFromNib ()
		{
			this.pvPassword.ShowOptionButton = true;
			this.pvPassword.ShowToggleButton = true;

			// Binding to our interface elements
			pvPassword.TextField.Bind (new NSString ("value"), this, "vmWarePassword", ObjectHelper.NSDictionaryEmpty);
			// The NSNegateBoolean transformer inverts the flag: always-prompt true disables the
			// password view, and false enables it.
			pvPassword.Bind (new NSString ("enabled"), this, "vmWareAlwaysPrompt", NSDictionary.FromObjectAndKey (AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
		}

		[Action ("butBrowse_Click:")]
		private void ButBrowse_Click (Foundation.NSObject sender)
		{
			string hostSelectedFromRdmProvider = Kernel.UIService.SelectHost(null);
			
			// Only a non-empty result replaces the host; null or empty keeps the current value.
			if(!String.IsNullOrEmpty(hostSelectedFromRdmProvider))
			{
				// Assigning through the property rather than the model raises change
				// notifications, so a field bound to "vmWareHost" shows the new value.
				this.VMwareHost = hostSelectedFromRdmProvider;
			}
		}

		[Action ("chkAlwaysPrompt_Click:")]
		private void ChkAlwaysPrompt_Click (Foundation.NSObject sender)
		{
			// Reads the current flag; when prompting is on, the password is cleared through the
			// property so the bound field empties too.
			if (this.VMwareAlwaysPrompt) {
				this.VMwarePassword = string.Empty;
			}
		}

		private void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}
		}
	}
}
