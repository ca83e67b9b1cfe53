using System;
using System.Linq;

using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Holds no code of its own; the XIB defines its content and the controller below drives it.
    /// </summary>
    [Register("TelnetTerminalConnectionSettingsView")]
    public class TelnetTerminalConnectionSettingsView : Client.BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public TelnetTerminalConnectionSettingsView(IntPtr handle) : base(handle)
        {
            
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public TelnetTerminalConnectionSettingsView(NSCoder coder) : base(coder)
        {
         
        }
        #endregion

        /// <summary>
        /// No outlets are declared here, so nothing needs releasing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
