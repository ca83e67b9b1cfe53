/*
 * Declares a view class registered with Objective-C, with the handle and coder constructors that
 * native code and nib loading use.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Foundation;
	using Client;

	[Register("TemplateGroupSettingsView")]
	public class TemplateGroupSettingsView : BaseView
	{		
        public TemplateGroupSettingsView(IntPtr handle) : base(handle)
        {
        }
		
		[Export("initWithCoder:")]
		public TemplateGroupSettingsView (NSCoder coder) : base(coder)
		{
		}
	}
}
