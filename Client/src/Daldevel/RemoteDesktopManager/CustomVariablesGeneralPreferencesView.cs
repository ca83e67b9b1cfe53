/*
 * Registers a view class with the Objective-C runtime; its constructors, from a native handle or a
 * decoding coder, only pass their argument to the base view.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CustomVariablesGeneralPreferencesView")]
    public class CustomVariablesGeneralPreferencesView : Client.BaseView
    {
        public CustomVariablesGeneralPreferencesView(IntPtr handle) : base(handle) { }

        [Export ("initWithCoder:")]
        public CustomVariablesGeneralPreferencesView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
