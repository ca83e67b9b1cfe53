/*
 * Settings editor for Jump Desktop connections, linked to its type descriptor through the
 * attribute. After the nib loads, the port selector and password field are bound to
 * ConnectionModel.JumpDesktop. The controller also observes that object's protocol, so VncSelected
 * and the default port hint follow it. OK is refused until a host is entered.
 */
using System;
using AppKit;
using Client;
using Client.Common;
using Client.Controls;
using Client.Scaffolds;
using Client.Scaffolds.Controllers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using CoreServices;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("JumpDesktopConnectionSettingsViewController"), EditorForTypeDescriptor(typeof(JumpDesktopConnectionTypeDescriptor))]
	public class JumpDesktopConnectionSettingsViewController : BaseSettingsViewController
	{
		bool _vncSelected;

		[Outlet]
		PortSelectorView psPort { get; set; }

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		[Export("vncSelected")]
		public bool VncSelected
		{
			get => _vncSelected;
			set
			{
				WillChangeValue(nameof(VncSelected));
				
				this._vncSelected = value;

				DidChangeValue(nameof(VncSelected));
			}
		}

		public JumpDesktopConnectionSettingsView View => (JumpDesktopConnectionSettingsView) base.View;

		public JumpDesktopConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public JumpDesktopConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public JumpDesktopConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(JumpDesktopConnectionSettingsViewController), NSBundle.MainBundle)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.pvPassword.ShowOptionButton = true;
			this.pvPassword.ShowToggleButton = true;

			this.psPort.Bind(nameof(ConnectionModel.JumpDesktop.Port), ConnectionModel.JumpDesktop, "port", null);
			// The continuous-updates option pushes each keystroke into the model's password rather
			// than waiting for editing to end.
			this.pvPassword.TextField.Bind(new NSString(nameof(pvPassword.TextField.StringValue)), ConnectionModel.JumpDesktop, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			this.VncSelected = ConnectionModel.JumpDesktop.JumpDesktopProtocolValue.Text == JumpDesktopProtocolValue.VncValue.Text;

			// Default port hint is 5900 when the protocol text matches VNC, and 3389 for any other
			// protocol.
			if (this.VncSelected)
			{
				this.psPort.DefaultPortLabel = 5900;                
			}
			else
			{
				this.psPort.DefaultPortLabel = 3389;
			}

			// Registers this controller as observer of the protocol key; the notifications are
			// handled in ObserveValue below.
			this.ConnectionModel.JumpDesktop.AddObserver(this, nameof(ConnectionModel.JumpDesktop.JumpDesktopProtocolValue), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			// Only a protocol change on this JumpDesktop model is handled here, repeating the port
			// choice made in AwakeFromNib. Every other notification goes to the base.
			if (ofObject == this.ConnectionModel.JumpDesktop)
			{
				if (keyPath == nameof(ConnectionModel.JumpDesktop.JumpDesktopProtocolValue))
				{
					this.VncSelected = ConnectionModel.JumpDesktop.JumpDesktopProtocolValue.Text == JumpDesktopProtocolValue.VncValue.Text;
					if (this.VncSelected)
					{
						this.psPort.DefaultPortLabel = 5900;
					}
					else
					{
						this.psPort.DefaultPortLabel = 3389;
					}
					return;
				}
			}

			base.ObserveValue(keyPath, ofObject, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			// A null or empty host shows a validation message and returns false, which refuses the
			// OK.
			if (string.IsNullOrEmpty(ConnectionModel.JumpDesktop.Host))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			return true;
		}
	}
}
