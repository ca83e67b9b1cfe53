using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiVaultSearchItemTextView")]
	public partial class MultiVaultSearchItemTextView : Client.BaseView
	{
		#region Constructors
		
		/// <summary>
		/// Used when the native object already exists and the runtime wraps it in a managed
		/// instance.
		/// </summary>
		public MultiVaultSearchItemTextView (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultSearchItemTextView (NSCoder coder) : base(coder)
		{
		}
		#endregion

	}
}
