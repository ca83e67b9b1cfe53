using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under its C# class name so a XIB can create it; it adds no behavior to
    /// BaseWindow.
    /// </summary>
    [Register(nameof(TrpPlayerWindow))]
    public class TrpPlayerWindow : BaseWindow
    {
        #region Constructors

        // Called when created from unmanaged code
        public TrpPlayerWindow(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public TrpPlayerWindow(NSCoder coder) : base(coder)
        {
        }

        #endregion

    }
}
