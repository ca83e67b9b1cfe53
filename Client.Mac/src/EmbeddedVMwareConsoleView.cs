using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under its C# class name so a XIB can refer to it by that name; the two
    /// constructors let the runtime create it from either a native handle or a nib.
    /// </summary>
    [Register(nameof(EmbeddedVMwareConsoleView))]
    public class EmbeddedVMwareConsoleView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public EmbeddedVMwareConsoleView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public EmbeddedVMwareConsoleView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }

}
