using System;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register name is how the Objective-C runtime and interface files find this class, so
    /// renaming it breaks XIB loading.
    /// </summary>
    [Register("SecurityRoleBrowserView")]
    public class SecurityRoleBrowserView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public SecurityRoleBrowserView(nint handle) : base(handle)
        {
            
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SecurityRoleBrowserView(NSCoder coder) : base(coder)
        {

        }
        #endregion

        /// <summary>
        /// Neither constructor calls this yet.
        /// </summary>
        private void Initialize()
        {
            
        }
    }
}
