namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.CodeDom.Compiler;
	using ObjCRuntime;
	using Foundation;
	using AppKit;

	[Register ("SelectComputerView")]
	public class SelectComputerView : Client.BaseView
	{
		[Export("initWithCoder:")]
		public SelectComputerView (NSCoder coder) : base (coder)
		{
		}
		
		public SelectComputerView (IntPtr handle) : base (handle)
		{
		}
	}
}
