/*
 * Supplies the two native constructors that a view needs: one that wraps an existing native handle
 * and one that loads from an archive.
 */
using System;
using Foundation;

namespace Client
{
    public partial class PromptPAMCheckOutSettingsView : BaseView
    {
        public PromptPAMCheckOutSettingsView (IntPtr handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public PromptPAMCheckOutSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
