/*
 * Native-backed view registered with the Objective-C runtime so it can be created from a handle or
 * unarchived from a nib.
 */
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ManagePassPhraseDictionariesView")]
	public class ManagePassPhraseDictionariesView : BaseView
	{
		public ManagePassPhraseDictionariesView(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ManagePassPhraseDictionariesView(NSCoder coder) : base(coder)
		{
		}
	}
}
