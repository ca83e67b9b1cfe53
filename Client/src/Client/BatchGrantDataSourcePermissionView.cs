/*
 * Declares a view that the Objective-C runtime knows by its registered name, with only the two
 * constructors needed when a native instance is wrapped or loaded from an archived interface.
 */
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;

namespace Client
{
    [Register("BatchGrantDataSourcePermissionView")]
    public class BatchGrantDataSourcePermissionView : BaseView
    {
        #region Constructors
        public BatchGrantDataSourcePermissionView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchGrantDataSourcePermissionView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
