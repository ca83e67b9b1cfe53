using AppKit;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	// The strongly typed NSView
	class ImageSelection:BaseView
	{
		// Called when created from unmanaged code
		public ImageSelection(NativeHandle handle)
			: base(handle)
		{
		}
		/// <summary>
		/// Needed so the view can be created when it is loaded from an archived interface file.
		/// </summary>
		[Export("initWithCoder:")]
		public ImageSelection(NSCoder coder)
			: base(coder)
		{
		}
	}
}
