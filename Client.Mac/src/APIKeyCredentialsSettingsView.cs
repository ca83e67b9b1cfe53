/*
 * Nib-backed view for the API key credential settings panel; both constructors just pass the
 * native handle or coder through.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("APIKeyCredentialsSettingsView")]
	public class APIKeyCredentialsSettingsView : Client.BaseView
	{
		#region Constructors

		public APIKeyCredentialsSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public APIKeyCredentialsSettingsView(NSCoder coder) : base(coder)
		{
		}
	
		#endregion
	}
}
