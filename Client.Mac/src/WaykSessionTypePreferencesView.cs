using Foundation;
using System;
using System.Linq;
using Client;
using Core;

using AppKit;


namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so a XIB or the Objective-C runtime can create it. The
    /// controller's View property casts to this type, so the XIB view must be of this class.
    /// </summary>
    [Register("WaykSessionTypePreferencesView")]
    public class WaykSessionTypePreferencesView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public WaykSessionTypePreferencesView(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public WaykSessionTypePreferencesView(NSCoder coder) : base(coder)
        {
        }
        
        #endregion
    }
}
