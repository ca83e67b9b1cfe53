namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System;
	using Client;
	using ObjCRuntime;
	using AppKit;
	using CoreGraphics;
	
	[Register ("EmbeddedRemoteEventsView")]
	public class EmbeddedRemoteEventsView : BaseView
	{
		public EmbeddedRemoteEventsView(nint handle) : base(handle) {}
		
		[Export("initWithCoder:")]
		public EmbeddedRemoteEventsView (NSCoder coder) : base(coder) {}
		
		void Initialize()
		{
		}
	}
}
