/*
 * Registers the ManageTerminalBroadcastWindow class with the Objective-C runtime. It adds nothing
 * to BaseWindow and only passes on the two ways the runtime constructs a window.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers.Terminal;
    using Foundation;
    using ObjCRuntime;

    [Register("ManageTerminalBroadcastWindow")]
    public class ManageTerminalBroadcastWindow : BaseWindow
    {
        #region Constructors

        /// <summary>
        /// Used when the runtime wraps an existing native window by its handle.
        /// </summary>
        public ManageTerminalBroadcastWindow(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ManageTerminalBroadcastWindow(NSCoder coder) : base(coder)
        {
        }

		void ReleaseDesignerOutlets()
		{
		}

        #endregion
    }
}
