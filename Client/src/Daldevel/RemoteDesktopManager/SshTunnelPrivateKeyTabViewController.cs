/*
 * Private Key tab controller that hands all key editing to a PrivateKeyView outlet. AwakeFromNib
 * wires that view to the Putty key file, key data, key type and passphrase of the model. On OK the
 * base check must pass first, and then the key view's own validation decides the result.
 */
using System;

using Foundation;
using AppKit;

using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
  [Register("SshTunnelPrivateKeyTabViewController")]
  public class SshTunnelPrivateKeyTabViewController : BaseSettingsViewController
  {
		public SshTunnelPrivateKeyTabViewController (IntPtr handle) : base (handle)
      {
      }

        [Export("initWithCoder:")]
        public SshTunnelPrivateKeyTabViewController(NSCoder coder) : base(coder)
        {
        }

        public SshTunnelPrivateKeyTabViewController(Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor)
            : base(descriptor, nameof(SshTunnelPrivateKeyTabViewController), NSBundle.MainBundle)
        {
        }

		public new SshTunnelPrivateKeyTabView View => (SshTunnelPrivateKeyTabView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The view is given this controller and the property names, and it reaches the Putty
			// key fields through the controller's ConnectionModel.
			pkPrivateKeyView.Initialize(this, nameof(ConnectionModel.Putty), nameof(ConnectionModel.Putty.PrivateKeyFileName), nameof(ConnectionModel.Putty.PrivateKeyData), nameof(ConnectionModel.Putty.PrivateKeyType), nameof(ConnectionModel.Putty.PrivateKeyPassPhrase));
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Runs only if the base check passed, so a base failure stops validation before the
			// key view is checked.
			return pkPrivateKeyView.OnBeforeOKClick();
		}

		[Outlet]
		private Client.Controls.PrivateKeyView pkPrivateKeyView { get; set; }

		private void ReleaseDesignerOutlets()
		{
			// Disposes the outlet once and sets it to null, so later calls skip it.
			if (pkPrivateKeyView != null)
			{
				pkPrivateKeyView.Dispose();
				pkPrivateKeyView = null;
			}
		}
	}
}
