/*
 * Declares a view class registered with Objective-C, with the handle and coder constructors that
 * native code and nib loading use.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Foundation;
	using Client;

	[Register ("AddFromTemplateGroupView")]
	public class AddFromTemplateGroupView : BaseView
	{		
        public AddFromTemplateGroupView(IntPtr handle) : base(handle)
        {
        }
		
		[Export("initWithCoder:")]
		public AddFromTemplateGroupView(NSCoder coder) : base(coder)
		{
		}
	}
}
