using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View class for the batch credential editor; it is registered under this name so the nib can
    /// instantiate it.
    /// </summary>
    [Register("BatchEditChangeCredentialView")]
    public class BatchEditChangeCredentialView : BaseView
    {
        public BatchEditChangeCredentialView(IntPtr handle) : base(handle)
        {
        }

        // NOTE: keep this, important, because implement before established on UIView in storyboard as its initializer and used to send bindings
        [Export("initWithCoder:")]
        public BatchEditChangeCredentialView(NSCoder coder) : base(coder)
        {
            
        }

        /// <summary>
        /// There are no outlets to release on this view.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
