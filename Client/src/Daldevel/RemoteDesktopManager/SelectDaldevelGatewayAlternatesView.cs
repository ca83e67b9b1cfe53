/*
 * Registers a BaseView subclass with the Objective-C runtime under its own class name. It adds
 * only the two constructors the runtime uses: one wraps an existing native handle and the other
 * decodes the view from an archive through initWithCoder:.
 */
using CoreGraphics;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

#nullable enable

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register(nameof(SelectDaldevelGatewayAlternatesView))]
    public partial class SelectDaldevelGatewayAlternatesView : BaseView
    {
        #region Constructors

        public SelectDaldevelGatewayAlternatesView(ObjCRuntime.NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectDaldevelGatewayAlternatesView(NSCoder coder) : base(coder) { }

        #endregion
    }
}
