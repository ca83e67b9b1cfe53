/*
 * Declares the native view class registered with the Objective-C runtime under its name, with the
 * handle and archive constructors AppKit uses; it holds no outlets.
 */
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PromptCommandLineView")]
	public class PromptCommandLineView : BaseView
	{
		public PromptCommandLineView (System.IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public PromptCommandLineView(NSCoder coder) : base(coder)
		{

		}

		#region Dispose

		void ReleaseDesignerOutlets()
		{
		}
		#endregion
	}
}
