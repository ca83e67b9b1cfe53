/*
 * Provides the private key override panel, registered through its attributes for SSH shell, PuTTY,
 * port forward, SSH tunnel and FTP connection types. On awakening it binds the key view's
 * "privateKey" binding to privateKeyEnabled and then initializes the key view. The
 * privateKeyEnabled property reads and writes OverridePrivateKey on the base controller's override
 * model. OK validation is handed to the key view.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PrivateKeyConnectionOverrideViewController"), 
	OverrideSettingsViewForTypeDescriptorAttribute(typeof(NativeSshShellConnectionTypeDescriptor)),
	OverrideSettingsViewForTypeDescriptorAttribute(typeof(PuttyConnectionTypeDescriptor)),
	OverrideSettingsViewForTypeDescriptorAttribute(typeof(NativePortForwardConnectionTypeDescriptor)),
	OverrideSettingsViewForTypeDescriptorAttribute(typeof(NativeSshTunnelConnectionTypeDescriptor)),
	OverrideSettingsViewForTypeDescriptorAttribute(typeof(FtpConnectionTypeDescriptor))]
    public class PrivateKeyConnectionOverrideViewController : BaseOverrideController
    {
		#region Fields

		private PrivateKeyView _pkSettings;

		#endregion

		#region Constructors

		public PrivateKeyConnectionOverrideViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PrivateKeyConnectionOverrideViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the interface named after the controller.
		/// </summary>
		public PrivateKeyConnectionOverrideViewController () : base ("PrivateKeyConnectionOverrideViewController")
		{
		}

		#endregion	

		#region Properties

		public new PrivateKeyConnectionOverrideView View
		{
			get { return (PrivateKeyConnectionOverrideView)base.View; }
		}

		/// <summary>
		/// Bound to the key view's "privateKey" binding, so toggling it turns the override model's
		/// OverridePrivateKey on or off.
		/// </summary>
		[Export ("privateKeyEnabled")]
		private bool privateKeyEnabled
		{
			get { return ConnectionOverrideModel.OverridePrivateKey; }
			set
			{
				// The change notices keep the bound key view in step when the value is set from
				// code.
				this.WillChangeValue ("privateKeyEnabled");
				ConnectionOverrideModel.OverridePrivateKey = value;
				this.DidChangeValue ("privateKeyEnabled");
			}
		}

		[Outlet]
		private PrivateKeyView pkSettings
		{
			get { return _pkSettings; }
			set { _pkSettings = value; }
		}

		#endregion
		
		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The binding uses an empty options dictionary, so no value transformer or other
			// binding option is applied.
			pkSettings.Bind(Extensions.ToNSString("privateKey"), this, "privateKeyEnabled", ObjectHelper.NSDictionaryEmpty);

			// Passes this controller, two name strings and a null final argument for
			// PrivateKeyView to work from.
			pkSettings.Initialize(this, "SshPrivateKey", "frmFtpSettings_32x32", null);
		}

		public override bool OnBeforeOKClick()
		{
			// Whatever the key view's check returns becomes this controller's answer, with no
			// check of its own.
			return pkSettings.OnBeforeOKClick();
		}

		private void ReleaseDesignerOutlets()
		{
			if (pkSettings != null)
			{
				pkSettings.Dispose();
				pkSettings = null;
			}
		}

		#endregion
    }
}
