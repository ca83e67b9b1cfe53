/*
 * Registers a base view under the Objective-C name EmbeddedGlobalLogList, with the handle and
 * coder constructors the runtime and nib loading use; it adds no other behaviour.
 */
using System;

using AppKit;
using Foundation;


using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedGlobalLogList")]
	public class EmbeddedGlobalLogList : BaseView
	{
		public EmbeddedGlobalLogList(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
        public EmbeddedGlobalLogList(NSCoder coder) : base(coder)
        {
        }

        private void FixViewState()
        {
			
        }
	}
}
