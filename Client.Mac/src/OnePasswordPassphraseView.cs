/*
 * Native-backed view for the 1Password passphrase prompt; both constructors only forward the
 * native handle or coder to the base view.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OnePasswordPassphraseView")]
	public partial class OnePasswordPassphraseView : BaseView
	{
		public OnePasswordPassphraseView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public OnePasswordPassphraseView(NSCoder coder) : base(coder)
		{
		}
	}
}
