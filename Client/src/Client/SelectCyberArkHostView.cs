/*
 * Registered view class for the CyberArk host page, with handle and coder constructors for
 * loading.
 */
using AppKit;
using CoreFoundation;
using Foundation;

namespace Client;

[Register("SelectCyberArkHostView")]
public class SelectCyberArkHostView : BaseView
{
	public SelectCyberArkHostView(NativeHandle handle) : base(handle)
	{
	}

	[Export("initWithCoder:")]
	public SelectCyberArkHostView(NSCoder coder) : base(coder)
	{
	}
}
