using System;

using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class OTPSettingsView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public OTPSettingsView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public OTPSettingsView(NSCoder coder) : base(coder)
		{
		}
        #endregion
    }
}
