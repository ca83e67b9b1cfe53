/*
 * Native view class for the key agent dialog, registered under its own name so the nib can load
 * it.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register ("KeyAgentManagerView")]
	public class KeyAgentManagerView : BaseView 
	{
		public KeyAgentManagerView(IntPtr handle) : base (handle)
		{
		}

        [Export ("initWithCoder:")]
        public KeyAgentManagerView(NSCoder coder) : base(coder)
        {
        }
    }
}
