/*
 * Native-backed view for the private key passphrase prompt; both constructors only forward the
 * native handle or coder to the base view.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PrivateKeyPassphraseView")]
	public partial class PrivateKeyPassphraseView : BaseView
	{
		public PrivateKeyPassphraseView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PrivateKeyPassphraseView(NSCoder coder) : base(coder)
		{
		}
	}
}
