/*
 * Native view class registered as SelectDaldevelPamHubEntryView; both constructors only forward to
 * Client.BaseView.
 */
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectDaldevelPamHubEntryView")]
	public class SelectDaldevelPamHubEntryView : Client.BaseView
	{
		public SelectDaldevelPamHubEntryView(NativeHandle handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public SelectDaldevelPamHubEntryView(NSCoder coder) : base(coder)
		{
		}
	}
}
