/*
 * Registered view for choosing a session. It only passes native-handle and coder construction on
 * to BaseView, and its dispose hook releases nothing.
 */
using AppKit;
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectSessionView")]
    public class SelectSessionView : BaseView
    {
        public SelectSessionView(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public SelectSessionView(NSCoder coder) : base(coder)
        {
            
        }

        private void objectDispose()
        {
            
        }
        
    }
}
