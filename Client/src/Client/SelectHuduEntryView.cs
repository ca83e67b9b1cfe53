/*
 * Registered view class for the Hudu entry page, with handle and coder constructors.
 */
using AppKit;
using CoreFoundation;
using Foundation;

namespace Client;

[Register("SelectHuduEntryView")]
public class SelectHuduEntryView : BaseView
{
	public SelectHuduEntryView(NativeHandle handle) : base(handle)
	{
	}

	[Export("initWithCoder:")]
	public SelectHuduEntryView(NSCoder coder) : base(coder)
	{
	}
}
