/*
 * Declares a view class registered with Objective-C, with the handle and coder constructors that
 * native code and nib loading use.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Foundation;
	using Client;

	[Register ("BlobContainerPropertiesView")]
	public class BlobContainerPropertiesView : BaseView
	{		
        public BlobContainerPropertiesView(IntPtr handle) : base(handle)
        {
        }
		
		[Export("initWithCoder:")]
		public BlobContainerPropertiesView(NSCoder coder) : base(coder)
		{
		}
	}
}
