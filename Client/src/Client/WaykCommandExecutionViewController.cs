/*
 * Declares a view controller for the Wayk command execution view. It can be created from a native
 * handle, from a coder, or by loading its nib from the main bundle.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    [Register("WaykCommandExecutionViewController")]
    public class WaykCommandExecutionViewController : BaseViewController
    {
        #region Properties

        #endregion

        #region Constructors

        public WaykCommandExecutionViewController(IntPtr handle) : base(handle)
        {  }

        [Export("initWithCoder:")]
        public WaykCommandExecutionViewController(NSCoder coder) : base(coder)
        {  }

        public WaykCommandExecutionViewController() : base("WaykCommandExecutionViewController", NSBundle.MainBundle)
        {  }

        /// <summary>
        /// Gets a strongly typed reference to the controller's assigned view.
        /// </summary>
        public new WaykCommandExecutionView View
        {
            get
            {
                // Hides the base View with a typed cast, which throws InvalidCastException if the
                // loaded view is of another class.
                return (WaykCommandExecutionView)base.View;
            }
        }
        
        #endregion
    }
}
