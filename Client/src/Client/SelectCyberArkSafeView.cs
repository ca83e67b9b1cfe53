/*
 * Registered view class for the CyberArk safe page, with handle and coder constructors for
 * loading.
 */
using AppKit;
using Client.Scaffolds;
using CoreFoundation;
using Foundation;

namespace Client;

[Register("SelectCyberArkSafeView")]
public class SelectCyberArkSafeView : BaseView
{
	public SelectCyberArkSafeView(NativeHandle handle) : base(handle)
	{
	}

	[Export("initWithCoder:")]
	public SelectCyberArkSafeView(NSCoder coder) : base(coder)
	{
	}
}
