/*
 * A nib-backed view for the extract-credential dialog, with the handle and coder constructors
 * AppKit uses to create it.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class RefactoringExtractCredentialEntryView : BaseView
    {
        public RefactoringExtractCredentialEntryView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RefactoringExtractCredentialEntryView(NSCoder coder) : base(coder)
        {
        }
    }
}
