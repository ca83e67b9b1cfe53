/*
 * A native view class registered under its own name so a nib can create it. It only has the handle
 * and coder constructors the runtime uses.
 */
using AppKit;
using CoreGraphics;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(ThumbnailItemView))]
    public class ThumbnailItemView : BaseView
    {
        public ThumbnailItemView (NativeHandle handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public ThumbnailItemView (NSCoder coder) : base (coder)
        {
        }
                
    }
}
