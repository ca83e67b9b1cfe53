/*
 * Registers this view under its Objective-C class name so interface files can create it; both
 * constructors only forward to the base view.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client
{
    [Register("AzureActiveDirectoryAuthenticationView")]
    public class AzureActiveDirectoryAuthenticationView : BaseView
    {
        /// <summary>
        /// Used when the runtime wraps an existing native object by its handle.
        /// </summary>
        public AzureActiveDirectoryAuthenticationView(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AzureActiveDirectoryAuthenticationView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
