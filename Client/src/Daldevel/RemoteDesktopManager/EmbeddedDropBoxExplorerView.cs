/*
 * Declares a view class registered with Objective-C, with the handle and coder constructors that
 * native code and nib loading use.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Foundation;
	using Client;

	[Register ("EmbeddedDropBoxExplorerView")]
	public class EmbeddedDropBoxExplorerView : BaseView
	{		
        public EmbeddedDropBoxExplorerView(IntPtr handle) : base(handle)
        {
        }
		
		[Export("initWithCoder:")]
		public EmbeddedDropBoxExplorerView(NSCoder coder) : base(coder)
		{
		}
	}
}
