/*
 * Registered view for choosing an entry. It only passes native-handle and coder construction on to
 * BaseView.
 */
using AppKit;
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectSecretServerEntryView")]
    public class SelectSecretServerEntryView : BaseView
    {
        public SelectSecretServerEntryView(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public SelectSecretServerEntryView(NSCoder coder) : base(coder)
        {
            
        }

        /// <summary>
        /// Empty, so disposing this view releases nothing extra.
        /// </summary>
        private void objectDispose()
        {
            
        }
        
    }
}
