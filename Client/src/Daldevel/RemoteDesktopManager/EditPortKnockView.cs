/*
 * Defines the view class for the port-knock edit dialog, registered with Objective-C under that
 * name so nib loading can create it through either native constructor.
 */
using System;

using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditPortKnockView")]
	public class EditPortKnockView : BaseView
	{
        public EditPortKnockView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
		public EditPortKnockView(NSCoder coder) : base(coder)
		{

		}
	}
}
