/*
 * Binds the general tab's port selector and password view to a connection's VNC settings through
 * Cocoa bindings and key-value observing. AwakeFromNib sets up the bindings and starts observing
 * the model's credential source mode. ObserveValue recomputes LoginEnabled whenever that mode
 * changes, which enables or disables the bound password view. VNCPort converts between the model's
 * integer port and the NSNumber the port selector binds to. Release removes the observer added in
 * AwakeFromNib, so the two must stay paired.
 */
using System;
using System.Linq;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AppleRemoteDesktopGeneralTabViewController")]
	public partial class AppleRemoteDesktopGeneralTabViewController : BaseSettingsViewController
	{
		#region Properties
		/// <summary>
		/// Backing field; change it only through LoginEnabled so bound controls receive KVO
		/// notifications.
		/// </summary>
		bool loginEnabled = false;
		
		public AppleRemoteDesktopGeneralTabView View => (AppleRemoteDesktopGeneralTabView)base.View;

		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get => this.loginEnabled;
			set
			{
				// The key string must match the Export name, or the password view bound to
				// "loginEnabled" will not refresh.
				this.WillChangeValue("loginEnabled");
				this.loginEnabled = value;
				this.DidChangeValue("loginEnabled");
			}
		}
		
		[Export("vncPort")]
		public NSNumber VNCPort
		{
			get
			{
				// Converts the model's integer port to an NSNumber for the binding.
				return (NSNumber)this.ConnectionModel.VNC.Port;
			}
			set
			{
				this.WillChangeValue("vncPort");
				// A null value from the binding leaves the model's port unchanged, but the change
				// notifications still fire so the selector re-reads the current port.
				if (value != null)
				{
					this.ConnectionModel.VNC.Port = value.Int32Value;
				}
				this.DidChangeValue("vncPort");
			}
		}

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public AppleRemoteDesktopGeneralTabViewController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public AppleRemoteDesktopGeneralTabViewController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Call to load from the XIB/NIB file
		public AppleRemoteDesktopGeneralTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(AppleRemoteDesktopGeneralTabViewController), NSBundle.MainBundle)
		{
			Initialize();
		}

		#endregion
		
		#region Events

		partial void butBrowseClick(NSObject sender)
		{
			// A null result leaves the current host untouched.
			string result = Kernel.UIService.SelectHost(null);

			if (result != null)
				this.ConnectionModel.VNC.Host = result;
		}
		
		#endregion
		#region Overrides
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			((PasswordView)pvMsPassword).ShowOptionButton = true;
			((PasswordView)pvMsPassword).ShowToggleButton = true;

			// Login is enabled only when the credential source mode value is 0 and this is not a
			// batch edit; a null mode gives false, because null == 0 is false.
			LoginEnabled = this.ConnectionModel.CredentialSourceModeValue?.Value == 0 && !BatchEdit;
			// OldNew puts the new value into the change dictionary, which ObserveValue reads.
			ConnectionModel.AddObserver(this, nameof(this.ConnectionModel.CredentialSourceModeValue).ToNSString(), NSKeyValueObservingOptions.OldNew, IntPtr.Zero);

			// Two-way binds the selector's port to vncPort; 5900 is only the label shown as the
			// default.
			psPort.Bind("port".ToNSString(), this, "vncPort", ObjectHelper.NSDictionaryEmpty);
			psPort.DefaultPortLabel = 5900;

			// Continuous updates push the password into the VNC model on every keystroke instead
			// of when editing ends.
			pvMsPassword.TextField.Bind("value".ToNSString(), this.ConnectionModel.VNC, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvMsPassword.Bind("optionEnabled".ToNSString(), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			pvMsPassword.Bind("enabled".ToNSString(), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
		}
		
		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			if (observed == this.ConnectionModel && keyPath == nameof(this.ConnectionModel.CredentialSourceModeValue))
			{
				// Uses the same rule as AwakeFromNib, applied to the new value from the change
				// dictionary.
				this.LoginEnabled = (change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel)?.Value == 0 && !BatchEdit;
			}
			else
			{
				base.ObserveValue(keyPath, observed, change, context);
			}
		}

		public override bool Release()
		{
			// If the base refuses to release, the observer stays registered and false is returned.
			if (!base.Release())
			{
				return false;
			}

			if (this.ConnectionModel != null)
			{
				ConnectionModel.RemoveObserver(this, nameof(this.ConnectionModel.CredentialSourceModeValue), IntPtr.Zero);
			}
			
			return true;
		}
		
		#endregion
	}
}
