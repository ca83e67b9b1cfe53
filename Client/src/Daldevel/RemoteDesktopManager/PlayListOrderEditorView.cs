/*
 * Registers the Objective-C view class for the playlist order editor; its constructors only
 * forward the native handle or coder to BaseView.
 */
using System;

using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListOrderEditorView")]
    public class PlayListOrderEditorView : BaseView
    {
        public PlayListOrderEditorView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PlayListOrderEditorView(NSCoder coder) : base(coder)
        {
        }
    }
}
