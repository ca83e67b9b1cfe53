/*
 * Backs a settings view loaded from a nib; both constructors pass the native handle or archive to
 * BaseView.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SecureCRTConnectionSettingsView : BaseView
	{
		public SecureCRTConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SecureCRTConnectionSettingsView (NSCoder coder) : base(coder)
		{
		}
	}
}
