/*
 * Registers an empty BaseView subclass under a fixed Objective-C name, so nib content can
 * instantiate it through either native constructor.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditPasswordComplexityView")]
	public class EditPasswordComplexityView : BaseView
	{
		public EditPasswordComplexityView(nint handle) : base(handle)
		{		
		}
		
		[Export("initWithCoder:")]
		public EditPasswordComplexityView(NSCoder coder) : base(coder)
		{		
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
