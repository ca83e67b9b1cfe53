/*
 * Cocoa view class registered as GroupInfoView. It adds nothing to BaseView beyond the two
 * constructors the runtime uses to create it and to load it from a nib.
 */
using Client;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("GroupInfoView")]
    public class GroupInfoView : BaseView
    {
        public GroupInfoView(IntPtr handle) : base(handle)
        {
            
        }

		[Export("initWithCoder:")]
		public GroupInfoView(NSCoder coder) : base(coder)
		{

		}
	}
}
