/*
 * Edits the Viscosity VPN add-on settings in a VPN settings controller registered for
 * ViscosityAddOn. The only setting is a connection name kept in a KVC-exported field. AwakeFromNib
 * parses that name from the add-on's XML Properties. OnBeforeOKClick and
 * SaveConnectionFromControls both serialize a new ViscosityConfiguration holding the name back
 * into Properties. OK is refused when base validation fails or the name is empty.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System.Linq;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Views;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ViscosityVPNSettingsView")]
	public class ViscosityVPNSettingsView : BaseView
	{
		public ViscosityVPNSettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public ViscosityVPNSettingsView(NSCoder coder) : base(coder) { }
	}

	[Register("ViscosityVPNSettingsViewController")]
	[EditorForAddOn(typeof (ViscosityAddOn))]
	public class ViscosityVPNSettingsViewController : VPNSettingsViewController
	{
		public ViscosityVPNSettingsViewController(IntPtr handle) : base(handle) { }

		// Called when created from unmanaged code
		[Export("initWithCoder:")]		
		public ViscosityVPNSettingsViewController(NSCoder coder) : base(coder) { }

		public ViscosityVPNSettingsViewController(AddOnVPNTypeDescriptor descriptor) : base(descriptor, "ViscosityVPNSettingsView", NSBundle.MainBundle) { }

		public new ViscosityVPNSettingsView View => (ViscosityVPNSettingsView)base.View;

		private string _connectionName;
		[Export("connectionName")]
		private string ConnectionName
		{
			get { return _connectionName;}
			// Change notifications let a control bound to "connectionName" show values assigned
			// from code, such as the one parsed in AwakeFromNib.
			set { WillChangeValue ("connectionName"); _connectionName = value; DidChangeValue ("connectionName"); }
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			ViscosityConfiguration config = ViscosityConfiguration.FromXml (ConnectionModel.Connection.VPN.AddOn.Properties);
			this.ConnectionName = config.ConnectionName;
		}

        public override bool OnBeforeOKClick()
		{
			// Base validation runs first, and its refusal stops here before the name is checked or
			// anything is written.
			if (!base.OnBeforeOKClick ()) {
				return false;
			}
			if (string.IsNullOrEmpty (ConnectionName)) {
				Kernel.UIService.ShowErrorMessage (MsgResources.SessionNameIsRequired,false);
				return false;
			}       
			// A new configuration is built instead of reusing the parsed one, so the XML carries
			// the name plus whatever defaults ViscosityConfiguration has.
			ViscosityConfiguration config = new ViscosityConfiguration ();
			config.ConnectionName = this.ConnectionName;
			// Stamps a fixed add-on version string alongside the serialized properties.
			ConnectionModel.Connection.VPN.AddOn.AddOnVersion = "1.1.5";
			ConnectionModel.Connection.VPN.AddOn.Properties = config.ToXml ();
			return true;
		}

		public override void SaveConnectionFromControls(Connection connection)
		{
			// Same serialization as on OK, without the empty-name check or the version stamp.
			ViscosityConfiguration config = new ViscosityConfiguration ();
			config.ConnectionName = this.ConnectionName;
			ConnectionModel.Connection.VPN.AddOn.Properties = config.ToXml ();
		}

		public override void SetToDefault()
		{

		}
	}
}
