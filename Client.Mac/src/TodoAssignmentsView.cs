using System;
using Client;

using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Exposes this class to the Objective-C runtime under this name, so a nib can instantiate it
	/// by class name.
	/// </summary>
	[Register("TodoAssignmentsView")]
    public class TodoAssignmentsView : BaseView
    {
        public TodoAssignmentsView(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// Called when the view is loaded from a nib or storyboard archive.
        /// </summary>
        [Export("initWithCoder:")]
        public TodoAssignmentsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
