/*
 * Registers a BaseView subclass for the Objective-C runtime; it adds no members beyond the two
 * constructors.
 */
using Foundation;
using AppKit;
using System;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CopyOptionsView")]
    public class CopyOptionsView : BaseView
    {
        public CopyOptionsView(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// Nib and storyboard loading path.
        /// </summary>
        [Export("initWithCoder:")]
        public CopyOptionsView(NSCoder coder) : base(coder)
        {
        }
   }
}
