/*
 * Declares an NSView subclass registered with the Objective-C runtime as
 * ActionPanelShrunkItemView, so nibs can create it from a native handle or by decoding it through
 * initWithCoder.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Messages;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ActionPanelShrunkItemView")]
    public class ActionPanelShrunkItemView : NSView
    {
        #region Constructors

        public ActionPanelShrunkItemView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ActionPanelShrunkItemView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
