/*
 * Registers the group-information view under the Objective-C name GroupInfoView so a nib can
 * create it; both constructors only hand the native handle or decoder to Client.BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Client.Extensions;
using Foundation;
using Client.Core;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("GroupInfoView")]
    public class GroupInfoView : Client.BaseView
    {
        #region Constructors

        public GroupInfoView(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public GroupInfoView(NSCoder coder) : base(coder)
        {
            
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
