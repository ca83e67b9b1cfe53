using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// View class for the batch security-group dialog. The "Register" name must match the XIB class
	/// name.
	/// </summary>
	[Register ("BatchEditSecurityGroupView")]
	public class BatchEditSecurityGroupView : Client.BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public BatchEditSecurityGroupView (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public BatchEditSecurityGroupView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
}
