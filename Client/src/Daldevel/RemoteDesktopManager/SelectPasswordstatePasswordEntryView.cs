/*
 * The view registered as SelectPasswordstatePasswordEntryView. Its constructors forward a native
 * handle or a nib coder to BaseView, and it adds no members of its own.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectPasswordstatePasswordEntryView")]
    public class SelectPasswordstatePasswordEntryView : BaseView
    {
        #region Constructor

        public SelectPasswordstatePasswordEntryView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPasswordstatePasswordEntryView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
