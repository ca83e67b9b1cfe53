/*
 * Registers an empty BaseView subclass with the Objective-C runtime under this name, so native
 * code and archived layouts can create it.
 */
using AppKit;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchActionCustomAppleScriptView")]
    public class BatchActionCustomAppleScriptView : BaseView
    {
        /// <summary>
        /// Runtime path for wrapping an existing native object.
        /// </summary>
        public BatchActionCustomAppleScriptView(nint handle) : base(handle)
        {

        }
        [Export("initWithCoder:")]
        public BatchActionCustomAppleScriptView(NSCoder coder) : base(coder)
        {

        }
    }
}
