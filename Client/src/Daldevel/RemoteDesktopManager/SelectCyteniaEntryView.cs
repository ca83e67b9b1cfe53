using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Native view class for the Cytenia account picker; the constructors only forward to the base
	/// view.
	/// </summary>
	[Register("SelectCyteniaEntryView")]
	public class SelectCyteniaEntryView : Client.BaseView
	{
		public SelectCyteniaEntryView(NativeHandle handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public SelectCyteniaEntryView(NSCoder coder) : base(coder)
		{
		}
	}
}
