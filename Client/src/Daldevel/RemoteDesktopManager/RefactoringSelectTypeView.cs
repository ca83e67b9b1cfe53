/*
 * Declares two AppKit views registered with the Objective-C runtime, each having only constructors
 * for a native handle and for nib decoding. RefactoringSelectTypeViewController casts its View to
 * the first one, and the second overrides AwakeFromNib only to call the base.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RefactoringSelectTypeView")]
    public class RefactoringSelectTypeView : BaseView
    {
        /// <summary>
        /// Called when created from unmanaged code.
        /// </summary>
        public RefactoringSelectTypeView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RefactoringSelectTypeView(NSCoder coder) : base(coder)
        {
        }

    }

    [Register("RefactoringSelectConnectionForParentView")]
    public class RefactoringSelectConnectionForParentView : BaseView
    {
        public RefactoringSelectConnectionForParentView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RefactoringSelectConnectionForParentView(NSCoder coder) : base(coder)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

    }
}
