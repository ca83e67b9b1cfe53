/*
 * Registers the native view class IntelAMTSettingsTabView, the type the Settings tab controller
 * casts its View to, with only the handle and coder constructors BaseView needs.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTSettingsTabView")]
    public class IntelAMTSettingsTabView : BaseView
    {
        #region Constructors

        public IntelAMTSettingsTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IntelAMTSettingsTabView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion
    }
}
