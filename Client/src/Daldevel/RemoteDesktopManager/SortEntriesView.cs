/*
 * A nib-backed view for the sort-entries dialog, providing the handle and coder constructors
 * AppKit needs.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SortEntriesView : BaseView
    {
        public SortEntriesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SortEntriesView(NSCoder coder) : base(coder)
        {
        }
    }
}
