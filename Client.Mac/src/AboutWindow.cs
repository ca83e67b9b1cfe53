using System;
using Foundation;
using AppKit;
using Client;
namespace Daldevel.RemoteDesktopManager
{
	public partial class AboutWindow : BaseWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public AboutWindow (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AboutWindow (NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
